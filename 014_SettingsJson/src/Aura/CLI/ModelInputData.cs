/*
 * Data holders for CLI model input: ModelsInputData wraps a list of models, each model has a file
 * path, a transformation, layup rules and masks, and each mask pairs a file path with a mask rule.
 */
using System.Collections.Generic;
using Cyrinia.Aura.Models.Entities;
using Cyrinia.SettingsDB.Settings;

namespace Aura.CLI
{
    public class ModelInputData
    {
        public string Filepath { get; set; }
        public ModelTransformation Transformation { get; set; }
        public List<LayupRule> LayupRules { get; set; }

        public List<MaskInputData> Masks { get; set; }
    }

    public class MaskInputData
    {
        public string Filepath { get; set; }
        public MaskRule MaskRule { get; set; }
    }

    public class ModelsInputData
    {
        public List<ModelInputData> Models { get; set; }
    }
}
