/*
 * Converts old per-model layup data into new project-settings objects. ConvertOldModels rebuilds
 * each model's triangle mesh as an Eyeshot Mesh and puts it in a throwaway Design so it has a
 * layer, then hands it to ConvertOldModel. ConvertOldModel turns each old layup entry into a new
 * LayupRule through CreateLayupRule, all tied to one fresh Guid, and removes the rule with the
 * highest priority. The mesh is stored in the result as STL, gzip-compressed and base64-encoded by
 * ConvertEntityToString.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;

namespace SettingsConverter
{
    public static class ProjectSettingFactory
    {
        /// <summary>
        /// Returns one converted entry per input, in input order; an empty input list gives an
        /// empty result.
        /// </summary>
        public static List<Cyrinia.SettingsDB.Settings.ProjectSettings.EntityWithLayupData> ConvertOldModels(List<EntityWithLayupData> entitiesWithLayupData)
        {
            List<Cyrinia.SettingsDB.Settings.ProjectSettings.EntityWithLayupData> newEntitiesWithLayupData = new List<Cyrinia.SettingsDB.Settings.ProjectSettings.EntityWithLayupData>();
            foreach (var entityWithLayupData in entitiesWithLayupData)
            {
                // The mesh is sized exactly to the source counts, so the two copy loops below
                // index the source lists only within range.
                Mesh oldMesh = new devDept.Eyeshot.Entities.Mesh(entityWithLayupData.Points.Count, entityWithLayupData.Triangles.Count, Mesh.natureType.RichSmooth);
                for (int i = 0; i < oldMesh.Vertices.Length; i++)
                    oldMesh.Vertices[i] = new devDept.Geometry.Point3D(entityWithLayupData.Points[i].X, entityWithLayupData.Points[i].Y, entityWithLayupData.Points[i].Z);
                for (int i = 0; i < oldMesh.Triangles.Length; i++)
                {
                    var sourceTriangle = entityWithLayupData.Triangles[i];
                    // Each smooth triangle copies the three vertex indices and the three N values
                    // of the source triangle one to one.
                    oldMesh.Triangles[i] = new SmoothTriangle(sourceTriangle.V1, sourceTriangle.V2, sourceTriangle.V3, sourceTriangle.N1, sourceTriangle.N2, sourceTriangle.N3);
                }
                // The Design exists only so the mesh has a layer to be exported with;
                // Layers.First() would throw if the collection were empty.
                devDept.Eyeshot.Control.Design model = new devDept.Eyeshot.Control.Design();
                model.Entities.Add(oldMesh);
                Layer layer = model.Layers.First();
                // 25 degrees in radians: 25 × π / 180 ≈ 0.436.
                oldMesh.SmoothingAngle = 25.0 * Math.PI / 180.0;

                var newEntityWithLayupData = ConvertOldModel(layer, entityWithLayupData, oldMesh);
                newEntitiesWithLayupData.Add(newEntityWithLayupData);
            }
            return newEntitiesWithLayupData;
        }

        public static Cyrinia.SettingsDB.Settings.ProjectSettings.EntityWithLayupData ConvertOldModel(Layer layer,
                                                                                                    EntityWithLayupData entityLayupData,
                                                                                                    Entity entity)
        {
            // The same Guid is passed to every new rule and to the returned entity, which links
            // the rules to their parent.
            Guid parentGuid = Guid.NewGuid();
            List<Cyrinia.SettingsDB.Settings.LayupRule> newLayupDatas = new List<Cyrinia.SettingsDB.Settings.LayupRule>();
            if (entityLayupData.LayupDatas != null)
            {
                foreach (var layupData in entityLayupData.LayupDatas)
                {
                    var item = CreateLayupRule(layupData.LayerIndex, layupData.RegionData.TruePriority, layupData.RegionData.StartHeightMM, layupData.RegionData.EndHeightMM, layupData.RegionData.LayupRule, parentGuid);
                    newLayupDatas.Add(item);
                }

                // Max is re-evaluated for each element tested, and FindIndex stops at the first
                // match, so with ties only the first is dropped: priorities 1, 3, 3 remove index 1
                // and leave 1, 3. On an empty list the predicate never runs, so Max is not called
                // and -1 skips the removal.
                var maxPriorityIndex = newLayupDatas.FindIndex(a => a.Priority == newLayupDatas.Max(b => b.Priority));
                if (maxPriorityIndex >= 0)
                    newLayupDatas.RemoveAt(maxPriorityIndex);
            }
            // Mask rules start empty and the model type is fixed to STL; the old name and enable
            // flags pass through unchanged.
            return new Cyrinia.SettingsDB.Settings.ProjectSettings.EntityWithLayupData(parentGuid,
                                                                                      newLayupDatas,
                                                                                      new List<Cyrinia.SettingsDB.Settings.MaskRule>(),
                                                                                      entityLayupData.ModelName,
                                                                                      ConvertEntityToString(entity, new devDept.Eyeshot.LayerKeyedCollection(layer)),
                                                                                      Cyrinia.Aura.Models.Enums.ModelType.STL,
                                                                                      entityLayupData.TrueEnabled,
                                                                                      entityLayupData.TrueEnableData,
                                                                                      false,
                                                                                      true);
        }

        /// <summary>
        /// Exports the single entity to STL in memory, gzips that buffer into a second stream, and
        /// returns the compressed bytes as base64 text.
        /// </summary>
        private static string ConvertEntityToString(Entity entity, LayerKeyedCollection layersCollection)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (MemoryStream memStream = new MemoryStream())
                {
                    var entities = new List<Entity>() { entity };
                    WriteSTL writeStl = new WriteSTL(new WriteParams(entities, layersCollection, null, false), memStream, false);
                    writeStl.DoWork();

                    // leaveOpen is true so the outer stream survives disposal of the gzip stream
                    // and can still be read.
                    using (System.IO.Compression.GZipStream compressionStream = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Compress, true))
                    {                    
                        memStream.Seek(0, SeekOrigin.Begin);
                        memStream.WriteTo(compressionStream);
                        compressionStream.Flush();
                        // Closing the gzip stream writes its final block and footer; ToArray is
                        // called only after this so the output is complete.
                        compressionStream.Close();
                        return Convert.ToBase64String(stream.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Builds a rule owned by parentGuid with the given layer, priority and height range, then
        /// copies each old True value into the Total of the matching new setting.
        /// </summary>
        private static Cyrinia.SettingsDB.Settings.LayupRule CreateLayupRule(int layerIndex, int priority, double startHeightMM, double endHeightMM, Cyrinia.Settings.Memento.ILayupRule layupRule, Guid parentGuid)
        {
            var newLayupRule = new Cyrinia.SettingsDB.Settings.LayupRule(parentGuid, true)
            {
                LayerIndex = layerIndex,
                Priority = priority,                                    
                StartHeightMM = startHeightMM,
                EndHeightMM = endHeightMM,
            };

            newLayupRule.Inset0Count.Total = layupRule.TrueInset0Count;
            newLayupRule.InsetXPCount.Total = layupRule.TrueInsetXPOnlyCount;

            newLayupRule.GenerateFiberPerimeters.Total = layupRule.TrueGenerateFiberPerimeters;
            newLayupRule.InsetFOuterCount.Total = layupRule.TrueInsetFOuterCount;
            newLayupRule.InsetFInnerCount.Total = layupRule.TrueInsetFInnerCount;
            newLayupRule.InsetXPOuterWithFiberCount.Total = layupRule.TrueOuterPlasticWhenFiberCount;
            newLayupRule.InsetXPInnerWithFiberCount.Total = layupRule.TrueInnerPlasticWhenFiberCount;

            newLayupRule.GenerateFiberInfill.Total = layupRule.TrueGenerateFiberInfill;
            // The enum is mapped by name: the old value's name is parsed as a FiberInfillType, so
            // a name absent from the new enum makes Enum.Parse throw.
            newLayupRule.InfillFType.Total = (Cyrinia.SettingsDB.Enums.FiberInfillType)((Enum.Parse(typeof(Cyrinia.SettingsDB.Enums.FiberInfillType), layupRule.TrueFiberInfillType.ToString())));

            newLayupRule.InfillFRhombicFillDensity.Total = layupRule.TrueRombicGridDensity;
            newLayupRule.InfillFRhombicFirstRibAngle.Total = layupRule.TrueRombicGridFirstRibAngle;
            newLayupRule.InfillFRhombicSecondRibAngle.Total = layupRule.TrueRombicGridSecondRibAngle;

            newLayupRule.InfillFAnisogridFillDensity.Total = layupRule.TrueAnisogridDensity;
            newLayupRule.InfillFAnisogridFillAngle.Total = layupRule.TrueAnisogridOrientation;
            newLayupRule.InfillFAnisogridRibsAngle.Total = layupRule.TrueAnisogridAngleBetweenMainRibs;

            newLayupRule.InfillFIsogridFillDensity.Total = layupRule.TrueIsogridDensity;
            newLayupRule.InfillFIsogridFillAngle.Total = layupRule.TrueIsogridOrientation;
            newLayupRule.InfillFSolidAngleList.Total = layupRule.AngleList;

            newLayupRule.InfillPCellularFillDensity.Total = layupRule.TrueInfillCPercent;
            // FixChanges runs only after every Total above has been assigned.
            newLayupRule.FixChanges();

            return newLayupRule;
        }
    }
}
