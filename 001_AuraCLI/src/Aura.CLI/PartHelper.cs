/*
 * Builds slicing Part objects from meshes that come from three sources: an in-memory mesh with
 * rules, a project entity holding model strings, or model files on disk. Both LoadPartsAsync
 * overloads load meshes through the mesh service, then create one Part per mesh on thread-pool
 * tasks and await them together. The JSON-driven overload also applies each model's transformation
 * to its meshes and masks. It then attaches either mask parts or priority-sorted layup rules.
 * Masks take precedence over layup rules, both when the lists are built and in the flags
 * CreatePart sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using g3;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SlicingEngine;
using ProjectSettings = Cyrinia.SettingsDB.Settings.ProjectSettings;

namespace Aura.CLI
{
    public class PartHelper : IPartHelper
    {
        private readonly IMeshService _meshService;
        private readonly IJsonService _jsonService;
        private readonly IFileService _fileService;

        public PartHelper(IMeshService meshService, IFileService fileService, IJsonService jsonService)
        {
            _meshService = meshService;
            _fileService = fileService;
            _jsonService = jsonService;
        }
        
        /// <summary>
        /// Creates Part for Slicing from Loaded Mesh and LayupRules. Mesh should be already translated to correct orientation.
        /// </summary>
        /// <see cref="MeshService.TransformMeshes"/>
        /// <param name="rawMesh">Light vector mesh.</param>
        /// <param name="layupRules">Custom layup rules.</param>
        /// <returns><see cref="Part"/></returns>
        public Part CreatePart(IDeformableMesh rawMesh, List<LayupRule> layupRules, List<MaskPart> maskParts)
        {
            
            // A null mesh yields a null Part instead of an exception.
            if (rawMesh == null)
            {
                return null;
            }

            var part = new Part();
            part.Mesh = Cyrinia.SlicingEngine.PartHelper.CreateMesh(rawMesh);
            part.LayupRules = layupRules;
            part.MaskData = maskParts;
            // When both lists are non-empty, only EnableMaskData is set, though LayupRules is
            // still assigned. Null or empty lists leave both flags untouched here.
            if (maskParts != null && maskParts.Count > 0)
            {
                part.EnableMaskData = true;
            }
            else if (layupRules != null && layupRules.Count > 0)
            {
                part.EnableLayupData = true;
            }
            return part;
        }

        /// <summary>
        /// Creates Part for Slicing from PE entity, using it's Model string and taking first model from 
        /// ImportFromStringAsync result
        /// </summary>
        /// <param name="entity">EntityWithLayupData</param>
        /// <returns><see cref="Part"/></returns>
        public Part CreatePart(ProjectSettings.EntityWithLayupData entity)
        {
            // This Select is lazy, so the mask meshes are only built when ToList runs in the call
            // below. Each model string is converted as STL, and only the first resulting mesh is
            // used.
            var maskParts = entity.MaskRules.Select(maskRule => new MaskPart()
            {
                Mesh = Cyrinia.SlicingEngine.PartHelper.CreateMesh(MeshService.ConvertStringToMesh(maskRule.Model, Cyrinia.Aura.Models.Enums.ModelType.STL)[0]),
                Priority = maskRule.Priority,
                MaskRule = maskRule
            });
            return CreatePart(MeshService.ConvertStringToMesh(entity.Model, Cyrinia.Aura.Models.Enums.ModelType.STL)[0],
                entity.LayupRules,
                maskParts.ToList());
        }

        /// <summary>
        /// Loads models from model paths and creates parts.
        /// </summary>
        /// <param name="modelPaths">paths to STL or 3MF models</param>
        /// <param name="center">If true and there is only one part puts it to the buildplate center.</param>
        /// <returns>List of parts to slice</returns>
        public async Task<List<Part>> LoadPartsAsync(List<string> modelPaths, bool center, double buildPlateXSize, double buildPlateYSize)
        {
            var meshes = await _meshService.LoadMeshesAsync(modelPaths);
            // Centering applies only when exactly one path was given and that file produced
            // exactly one mesh. Groups are matched to paths by their Item1 path string, and First
            // throws if no group carries that path.
            if (center && modelPaths.Count == 1 && meshes.First(a => a.Item1 == modelPaths[0]).Item2.Count == 1)
            {
                // The mesh is centered before any Part is created from it, so the parts see the
                // moved mesh.
                _meshService.CenterMesh(meshes.First(a => a.Item1 == modelPaths[0]).Item2.First(), buildPlateXSize, buildPlateYSize);
            }
            List<Task<Part>> partTasks = new List<Task<Part>>();
            foreach ((string, List<IDeformableMesh>) meshGroup in meshes)
            {
                foreach (var mesh in meshGroup.Item2)
                {
#pragma warning disable 1998
                    var partLayers = Task.Run(async () => CreatePart(mesh, null, null));
#pragma warning restore 1998
                    partTasks.Add(partLayers);
                }
            }
            // WhenAll returns results in the order the tasks were added: group order first, then
            // mesh order within each group.
            var result = await Task.WhenAll(partTasks);
            return result.ToList();
        }

        /// <summary>
        /// Loads project settings data from models input data file
        /// </summary>
        /// <param name="inputFilePath">Path to input data file where input data is written in JSON</param>
        /// <returns>List of parts to slice</returns>
        public async Task<List<Part>> LoadPartsAsync(string inputFilePath)
        {
            if (!_fileService.FileExists(inputFilePath))
            {
                throw new Exception("Invalid path to input data file");
            }

            var inputData = _jsonService.DeserializeObject<ModelsInputData>(inputFilePath);
            var loadedMeshes = await _meshService.LoadMeshesAsync(inputData.Models.Select(a => a.Filepath).ToList());

            // The number of returned groups must equal the number of input models, or loading
            // counts as failed.
            if (loadedMeshes.Count != inputData.Models.Count)
            {
                throw new Exception("Can't load meshes from input file: " + inputFilePath);
            }

            // Keys are List instances, which compare by reference, so each loaded group is paired
            // with exactly one model entry.
            var meshSortDictionary = new Dictionary<List<IDeformableMesh>, ModelInputData>();
            foreach (var model in inputData.Models)
            {
                // The ContainsKey check skips groups that are already claimed. For example, if
                // models A and B both name file x, A takes the first x group and B takes the
                // second.
                meshSortDictionary.Add(loadedMeshes.First(a => a.Item1 == model.Filepath && !meshSortDictionary.ContainsKey(a.Item2)).Item2, model);
            }

            var partTasks = new List<Task<Part>>();
            foreach (var meshes in meshSortDictionary)
            {
                // Orients the model's meshes before CreatePart, whose summary expects meshes
                // already transformed.
                MeshService.TransformMeshes(meshes.Key, meshes.Value.Transformation);

                // These lists are created once per model, and the same instances are shared by
                // every Part made from that model's meshes.
                var layupRules = new List<LayupRule>();
                var maskParts = new List<MaskPart>();

                if (meshes.Value.Masks != null && meshes.Value.Masks.Count > 0)
                {
                    var maskMeshes = await _meshService.LoadMeshesAsync(meshes.Value.Masks.Select(a => a.Filepath).ToList());
                    if (maskMeshes.Count != meshes.Value.Masks.Count)
                    {
                        throw new Exception("Can't load mask meshes from input file: " + inputFilePath);
                    }

                    var meshMasks = maskMeshes.SelectMany(a => a.Item2).ToArray();
                    // Masks receive the model's transformation so they stay aligned with the
                    // model.
                    MeshService.TransformMeshes(meshMasks, meshes.Value.Transformation);
                    
                    for (int i = 0; i < meshes.Value.Masks.Count; i++)
                    {
                        // Every mesh in a mask file becomes its own MaskPart, carrying that mask's
                        // rule and priority.
                        foreach (var maskMesh in maskMeshes.First(a => a.Item1 == meshes.Value.Masks[i].Filepath).Item2)
                        {
                            var maskPart = new MaskPart()
                            { 
                                MaskRule = meshes.Value.Masks[i].MaskRule, 
                                Mesh = Cyrinia.SlicingEngine.PartHelper.CreateMesh(maskMesh),
                                Priority = meshes.Value.Masks[i].MaskRule.Priority
                            };
                            maskParts.Add(maskPart);
                        }
                    }
                }
                else if (meshes.Value.LayupRules != null)
                {
                    foreach (var layupRule in meshes.Value.LayupRules?.OrderBy(a => a.Priority))
                    {
                        layupRules.Add(layupRule);
                    }
                }
                
                foreach (var entity in meshes.Key)
                {
                    #pragma warning disable 1998
                    // maskParts is non-empty only when masks were loaded, so the flag CreatePart
                    // chooses matches the branch taken above.
                    var partLayers = Task.Run(async () => CreatePart(entity, layupRules, maskParts));
                    #pragma warning restore 1998
                    partTasks.Add(partLayers);
                }
            }

            var result = await Task.WhenAll(partTasks);
            return result.ToList();
        }
    }
}
