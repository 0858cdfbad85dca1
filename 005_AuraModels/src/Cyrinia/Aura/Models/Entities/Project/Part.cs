/*
 * Describes one model part of a project: its identity, its model type, its toolpath, and whether
 * the part, its layups and its masks are enabled. Create starts a new part that is enabled, with
 * layups and masks turned off, and fills Model from the caller. Model and Mesh are left out of
 * JSON, so they are set after construction.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using g3;

using Cyrinia.Aura.Models.DTO.Settings;
using Cyrinia.Aura.Models.Enums;

using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;

namespace Cyrinia.Aura.Models.Entities.Project
{
    public class Part
    {
        public Guid Id { get; }
        public string Name { get; }

        /// <summary>
        /// Written to and read from JSON as the enum member's name, not its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ModelType Type { get; }

        [JsonIgnore]
        public string Model { get; set; } = null!;

        [NotMapped]
        [JsonIgnore]
        public IMesh Mesh { get; set; } = null!;

        /// <summary>
        /// Not mapped to the database but still serialized, because it has no JsonIgnore; only the
        /// JSON constructor assigns it.
        /// </summary>
        [NotMapped]
        public Toolpath Toolpath { get; }

        public bool IsEnabled { get; }
        public bool IsLayupsEnabled { get; }
        public bool IsMasksEnabled { get; }

        /// <summary>
        /// Leaves Toolpath null; Model and Mesh stay unset here too.
        /// </summary>
        public Part(Guid id, string name, ModelType type, bool isEnabled, bool isLayupsEnabled, bool isMasksEnabled)
        {
            Id = id;
            Name = name;
            Type = type;
            IsEnabled = isEnabled;
            IsLayupsEnabled = isLayupsEnabled;
            IsMasksEnabled = isMasksEnabled;
        }

        [JsonConstructor]
        public Part(Guid id, string name, ModelType type, Toolpath toolpath, bool isEnabled, bool isLayupsEnabled, bool isMasksEnabled)
        {
            Id = id;
            Name = name;
            Type = type;
            Toolpath = toolpath;
            IsEnabled = isEnabled;
            IsLayupsEnabled = isLayupsEnabled;
            IsMasksEnabled = isMasksEnabled;
        }

        /// <summary>
        /// Gives the part a new Guid and turns it on, with layups and masks off. Model is set
        /// afterwards because no constructor takes it.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static Part Create(string modelName, ModelType modelType, string model, Toolpath toolpath)
        {
            return new Part(
                Guid.NewGuid(),
                modelName,
                modelType,
                toolpath,
                true,
                false,
                false)
            {
                Model = model
            };
        }
    }
}
