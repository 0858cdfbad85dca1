/*
 * Turns viewport entities into slicer parts and runs the slicing engine on them. GenerateAsync
 * first builds one part per entity assembly on the thread pool. It then wraps the session and
 * edition in a SessionSet and runs the engine on a worker thread. CreatePart and CreateMaskPart
 * both get their geometry from CreateMesh, which rounds coordinates to three decimals and rebuilds
 * triangles from indexed vertices. Layup and mask data are attached to a part only when the
 * matching flag on the assembly is set.
 */
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.Aura.Models.Entities;
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SlicingEngine;
using Cyrinia.Slicer;
using devDept.Eyeshot.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mesh = Cyrinia.Slicer.Mesh;
using Triangle = Cyrinia.Slicer.Triangle;
using Point3D = Cyrinia.Aura.Models.Entities.Point3D;

namespace Aura.Managers
{
    public class SlicingManager : ISlicingManager
    {
        private readonly AuraViewportLayout _viewportLayout;
        private readonly AuraViewportManager _viewportManager;
        public SlicingManager(AuraViewportLayout viewportLayout, AuraViewportManager viewportManager)
        {
            _viewportLayout = viewportLayout;
            _viewportManager = viewportManager;
        }
        private Part CreatePart(string partName, Entity rawEntity,
            List<LayupRule>? layupRule, List<MaskPart>? maskData,
            bool enableLayupData, bool enableMaskData)
        {
            var mesh = CreateMesh(rawEntity);
            var part = new Part
            {
                PartName = partName,
                Mesh = mesh,
                EnableLayupData = enableLayupData
            };
            // When the flag is off, LayupRules keeps its default value even if rules were passed
            // in.
            if (enableLayupData) part.LayupRules = layupRule;
            part.EnableMaskData = enableMaskData;
            if (enableMaskData) part.MaskData = maskData;
            return part;
        }
        private MaskPart CreateMaskPart(Aura.CORE.MaskRuleExt maskRule)
        {
            var mesh = CreateMesh(maskRule.EntityModel.Entity);
            return new MaskPart
            {
                Mesh = mesh,
                MaskRule = maskRule,
                Priority = maskRule.Priority
            };
        }
        private Mesh CreateMesh(Entity entity)
        {
            var dxfModel = AuraViewportManager.GetMesh(entity);
            // When the viewport manager gives no mesh for the entity, null is returned to the
            // caller instead of an empty mesh.
            if (dxfModel == null) return null;
            var triangles = new List<Triangle>();
            var new3ds = new List<Point3D>();
            foreach (var point3D in dxfModel.Vertices)
            {
                // Each coordinate is rounded to three decimals, so 1.23456 becomes 1.235.
                var new3d = new Point3D(Math.Round(point3D.X, 3), Math.Round(point3D.Y, 3), Math.Round(point3D.Z, 3));
                new3ds.Add(new3d);
            }
            // V1, V2 and V3 are positions in the vertex list, so new3ds must stay in the same
            // order as dxfModel.Vertices.
            foreach (var indexTriangle in dxfModel.Triangles)
            {
                var vertices = new List<Point3D>
                  {
                  new3ds[indexTriangle.V1],
                  new3ds[indexTriangle.V2],
                new3ds[ indexTriangle.V3]
                  };
                var triangle = new Triangle();
                triangle.SetVertices(vertices);
                triangles.Add(triangle);
            }
            var mesh = new Mesh
            {
                Triangles = triangles,
                BoxMin = new Point3D(Math.Round(dxfModel.BoxMin.X, 3), Math.Round(dxfModel.BoxMin.Y, 3), Math.Round(dxfModel.BoxMin.Z, 3)),
                BoxMax = new Point3D(Math.Round(dxfModel.BoxMax.X, 3), Math.Round(dxfModel.BoxMax.Y, 3), Math.Round(dxfModel.BoxMax.Z, 3))
            };
            return mesh;
        }
        private async Task<List<Part>> CreatePartsAsync(List<Aura.CORE.EntityAssembly> entityAssemblies)
        {
            List<Task<Part>> partTasks = new List<Task<Part>>();
            entityAssemblies.ForEach((pair) =>
            {
                string partName = pair.EntityModel.Name;
                // The layup rules are copied into a new list, and null is used when layup data is
                // off or no rules exist.
                List<LayupRule>? regionData = pair.EnableLayupData ? pair.LayupRulesExt?.ToList() : null;
                // Mask parts and their meshes are built here on the calling thread, before the
                // part task starts.
                List<MaskPart>? maskData = pair.EnableMaskData ? pair.MaskRulesExt?.Select(this.CreateMaskPart).ToList() : null;

                // Each CreatePart call runs on the thread pool, and the loop values are captured
                // per iteration.
                partTasks.Add(Task.Run(() => CreatePart(partName, pair.EntityModel.Entity, regionData, maskData, pair.EnableLayupData, pair.EnableMaskData)));
            });
            // WhenAll keeps the input order, and an exception from any CreatePart is rethrown
            // here.
            var result = await Task.WhenAll(partTasks);
            return result.Where(a => a != null).ToList();
        }
        public async Task<(GenerationResult? Result, Exception? Error)> GenerateAsync(List<Aura.CORE.EntityAssembly> entityWithDataItems, ISessionModel session, Edition edition,
            GenerationService generationData, CancellationToken ct)
        {
            (IGenerationResult? mesh, Exception? error) result;
            var parts = await CreatePartsAsync(entityWithDataItems);
            var slicingEngine = new SlicingEngine();
            var data = new SessionSet(session, edition);
            // Task.Run unwraps the engine's task, so the awaited value is its (mesh, error) tuple,
            // and ct is passed through to the engine.
            result = await Task.Run(() => slicingEngine.GenerateAsync(data, parts, generationData, ct, null));
            // The result is cast to the concrete GenerationResult, a null mesh gives a null
            // Result, and the error is passed on unchanged.
            return (result.mesh != null ? (GenerationResult)result.mesh : null, result.error);
        }
    }
}
