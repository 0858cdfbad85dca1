/*
 * Builds and controls the viewport display of sliced print code: per-layer geometry toolpaths,
 * code-block marker references, an animated print simulation mesh and a nozzle arrow. Initialize
 * registers the marker blocks and the nozzle with the viewport manager. SetVisualData then fills
 * _layerDataDict, keyed by micro-layer index, and adds the geometry and code-block entities.
 * Layer-range, single-layer and simulation methods later toggle Visible on the entities held in
 * that dictionary, or drive PrintSimulationMesh, before asking the viewport to rerender.
 * EnterViewCode and ExitViewCode save and restore the ordinary scene around a code-viewing
 * session.
 */
using System.Collections.Concurrent;
using System.Drawing;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Aura.GuiModels.CodeViewer;
using Aura.GuiModels.Enums;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Models.Enums;
using Cyrinia.Aura.Util;
using Cyrinia.LayersStruct.PrintLayer;
using devDept;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Color = System.Drawing.Color;
using Point3D = devDept.Geometry.Point3D;

namespace Aura.Managers
{
    public class CodeViewerManager
    {
        #region fields and properties

        /// <summary>
        /// Alpha used for fully opaque colours. The same field supplies the "shown" alpha when
        /// simulation styles are toggled between 255 and 0.
        /// </summary>
        private const int TRANSPARENCY = 255;

        private AuraViewportManager _auraViewportManager;
        private List<LayerGeometryEntity> _geometryLayers;
        private Mesh _nozzleMesh;
        /// <summary>
        /// World position the nozzle arrow has been translated to by RenderSimulation. Null means
        /// the arrow still sits at its creation position.
        /// </summary>
        private Point3D _nozzleLatestPosition;
        private List<LayerCodeEntity> _blockLayers;
        private List<MicroLayerVisualData> _microLayersVisualData;
        /// <summary>
        /// Per-micro-layer entity lists, keyed by MicroLayerIndex and rebuilt on each SetVisualData
        /// call. It is null until the first call, so NumLayers and the range methods need
        /// SetVisualData to run first.
        /// </summary>
        private ConcurrentDictionary<int, FastCheckLayerData> _layerDataDict;
        private bool _isInCodeView;
        private List<Entity> _selectedMeshModels;
        private List<Entity> _visibleMeshModels;
        /// <summary>
        /// Layer-range bounds that the range-mode diffs are measured against. SetVisualData resets
        /// them to 1 and to the micro-layer count; otherwise only their public setters change them.
        /// </summary>
        public int EndLayerBeforeMove { get; set; }
        public int StartLayerBeforeMove { get; set; }
        public Dictionary<string, System.Drawing.Color> Styles { get; set; }
        public Dictionary<string, bool> PrintSimLayers { get; set; }
        public PrintSimulationMesh PrintSimulationMesh { get; private set; }
        public Toolpath SimToolpath { get; private set; }
        public int NumLayers => _layerDataDict.Count;

        #endregion


        #region Public methods

        /// <summary>
        /// Must run before any other call, because every method here routes its work through the
        /// stored viewport manager. It also registers the marker blocks and the nozzle mesh.
        /// </summary>
        internal void Initialize(AuraViewportManager auraViewportManager)
        {
            _auraViewportManager = auraViewportManager;

            CreateBlockTypeMarkerMeshes();
            CreateNozzleMesh(40);
        }

        /// <summary>
        /// Registers reusable marker blocks under the names "ExtrudeP", "ExtrudePF", "Retract" and
        /// "Cut". Each mesh uses byParent colouring, so the colour comes from whichever block
        /// reference places it.
        /// </summary>
        private void CreateBlockTypeMarkerMeshes()
        {
            // Steps Mesh
            Mesh stepsMesh = Mesh.CreateCone(0, 0.4, new Point3D(0, 0, 0), new Point3D(0, 0, 0.5), 10);
            // The cone has radius 0 at the origin and 0.4 at z = 0.5, so its tip points down onto
            // the insertion point.
            stepsMesh.ColorMethod = colorMethodType.byParent;
            Block stepsBlock = new Block("ExtrudeP");
            stepsBlock.Entities.Add(stepsMesh);
            _auraViewportManager.AddBlock(stepsBlock);
            Mesh nextStepsMesh = Mesh.CreateCone(0, 0.4, new Point3D(0, 0, 0), new Point3D(0, 0, 0.5), 10);
            nextStepsMesh.ColorMethod = colorMethodType.byParent;
            Block nextStepsBlock = new Block("ExtrudePF");
            nextStepsBlock.Entities.Add(nextStepsMesh);
            _auraViewportManager.AddBlock(nextStepsBlock);

            // Retractions Mesh
            Mesh retractMesh = Mesh.CreateCone(0.4, 0, new Point3D(0, 0, 0), new Point3D(0, 0, 0.5), 10);
            retractMesh.ColorMethod = colorMethodType.byParent;
            Block retractBlock = new Block("Retract");
            retractBlock.Entities.Add(retractMesh);
            _auraViewportManager.AddBlock(retractBlock);

            // CutRing Mesh
            Mesh cutRingPart1Mesh = Mesh.CreateTorus(0.6, 0.1, 10, 30);
            cutRingPart1Mesh.ColorMethod = colorMethodType.byParent;
            // Lifts the ring so its lowest point rests on z = 0.
            cutRingPart1Mesh.TransformBy(Transformation.CreateTranslation(0, 0, -cutRingPart1Mesh.BoxMin.Z));

            // CutLine Mesh
            double maxZ = (cutRingPart1Mesh.BoxMax.Z - cutRingPart1Mesh.BoxMin.Z) / 2;
            Mesh cutRingPart2Mesh = Mesh.CreateBox(0.8, 0.08, 0.04);
            cutRingPart2Mesh.ColorMethod = colorMethodType.byParent;
            Vector3D vec = new Vector3D(
                (cutRingPart2Mesh.BoxMax.X - cutRingPart2Mesh.BoxMin.X) / 2,
                (cutRingPart2Mesh.BoxMax.Y - cutRingPart2Mesh.BoxMin.Y) / 2,
                (cutRingPart2Mesh.BoxMax.Z - cutRingPart2Mesh.BoxMin.Z) / 2);
            // Shifts the box back by half its X and Y size and up so its middle reaches maxZ. A
            // box built from the origin corner ends up centred on the Z axis. For example, with
            // maxZ 0.1 and a box 0.04 high, it spans z 0.08 to 0.12.
            cutRingPart2Mesh.TransformBy(Transformation.CreateTranslation(-vec.X, -vec.Y, maxZ - vec.Z));

            // Clones the bar before rotating it, so the two copies can be turned by +45° and −45°
            // into an X across the ring.
            Mesh cutRingPart3Mesh = cutRingPart2Mesh.Clone() as Mesh;
            cutRingPart2Mesh.TransformBy(Transformation.CreateRotation(Math.PI / 4, Vector3D.AxisZ));
            cutRingPart3Mesh.TransformBy(Transformation.CreateRotation(-Math.PI / 4, Vector3D.AxisZ));

            Block cutBlock = new Block("Cut");
            cutBlock.Entities.Add(cutRingPart1Mesh);
            cutBlock.Entities.Add(cutRingPart2Mesh);
            cutBlock.Entities.Add(cutRingPart3Mesh);
            _auraViewportManager.AddBlock(cutBlock);
        }

        /// <summary>
        /// The arrow starts at z = 1 and points down −Z, and is scaled to 0.15 of sceneHeight. With
        /// the 40 passed by Initialize, the scale factor is 6. It is hidden until simulation or
        /// block mode shows it.
        /// </summary>
        private void CreateNozzleMesh(double sceneHeight)
        {
            _nozzleMesh = Mesh.CreateArrow(new Point3D(0, 0, 1), Vector3D.AxisMinusZ, 0.1, 0.7, 0.2, 0.3, 16,
                Mesh.natureType.Smooth, Mesh.edgeStyleType.Sharp);
            _nozzleMesh.Scale(0.15 * sceneHeight);
            _nozzleMesh.LayerName = BlockType.Nozzle.ToString();
            // Colour comes from the layer named after BlockType.Nozzle, the same layer the
            // simulation mesh is added to.
            _nozzleMesh.ColorMethod = colorMethodType.byLayer;
            _nozzleMesh.Visible = false;
            _nozzleMesh.Regen(0);

            // The nozzle is added as a temporary entity, not a regular one.
            _auraViewportManager.AddTempEntities(new List<Entity> { _nozzleMesh });
        }

        /// <summary>
        /// Keeps the caller's list by reference. UpdateLayerColor and UpdateLayerVisibility look
        /// types up in it, and DisposeGeometryLayers clears that same list instance.
        /// </summary>
        public void CreateGeometryLayers(List<LayerGeometryEntity> entities)
        {
            _geometryLayers = entities;
            foreach (var entity in entities)
            {
                CreateGeometryLayer(entity.Type, entity.Color, entity.Visibility);
            }
        }

        /// <summary>
        /// Names the viewport layer by the enum's string. The update methods later address it by
        /// that string. Alpha is forced opaque whatever alpha the incoming colour had.
        /// </summary>
        private void CreateGeometryLayer(EntityType type, Color color, bool visibility)
        {
            var newColor = Color.FromArgb(TRANSPARENCY, color.R, color.G, color.B);
            Layer layer = new(type.ToString(), newColor)
            {
                LineWeight = 1.5f,
                Visible = visibility
            };
            _auraViewportManager.AddLayer(layer);
        }

        /// <summary>
        /// Reapplies the stored per-style visibility to a newly built simulation mesh. Each style
        /// keeps its RGB, and its alpha becomes 255 when the flag is true or 0 when it is false.
        /// </summary>
        private void UpdatePrintSimLayers()
        {
            if (PrintSimulationMesh == null || PrintSimLayers == null) return;
            foreach (var entry in PrintSimLayers)
            {
                var newColor = Color.FromArgb(entry.Value ? TRANSPARENCY : 0,
                    PrintSimulationMesh.GetStyleColor(entry.Key));
                PrintSimulationMesh.SetStyleColor(entry.Key, newColor);
            }
        }

        /// <summary>
        /// Does nothing unless the type was passed to CreateGeometryLayers. This avoids recolouring
        /// a viewport layer that was never created here.
        /// </summary>
        public void UpdateLayerColor(EntityType type, Color color)
        {
            if (_geometryLayers == null) return;
            var layer = _geometryLayers.FirstOrDefault(layer => layer.Type == type);
            if (layer == null) return;

            var newColor = Color.FromArgb(TRANSPARENCY, color.R, color.G, color.B);
            _auraViewportManager.UpdateLayerColor(type.ToString(), newColor);
        }

        /// <summary>
        /// Keeps the style's current alpha, so a style hidden by UpdateSimTypeVisibility stays
        /// hidden after recolouring. Styles must be non-null. Its indexer adds the key if it is
        /// missing.
        /// </summary>
        public void UpdateSimLayerColor(string blockTypeStr, Color color)
        {
            if (PrintSimulationMesh == null) return;
            var colorWithSameTrans = PrintSimulationMesh.GetStyleColor(blockTypeStr);
            var newColor = Color.FromArgb(colorWithSameTrans.A, color.R, color.G, color.B);
            PrintSimulationMesh.SetStyleColor(blockTypeStr, newColor);
            Styles[blockTypeStr] = newColor;
            _auraViewportManager.RerenderLayout();
        }

        /// <summary>
        /// The guard only checks that block layers were created. It does not check that
        /// blockTypeStr is one of them.
        /// </summary>
        public void UpdateBlockLayerColor(string blockTypeStr, Color color)
        {
            if (_blockLayers == null) return;
            var newColor = Color.FromArgb(TRANSPARENCY, color.R, color.G, color.B);
            _auraViewportManager.UpdateLayerColor(blockTypeStr, newColor);
            _auraViewportManager.RerenderLayout();
        }

        /// <summary>
        /// The default alpha of 120 leaves the nozzle partly see-through over the simulated print.
        /// </summary>
        public void UpdateNozzleColor(Color color, int transparency = 120)
        {
            _nozzleMesh.Color = Color.FromArgb(transparency, color);
            _auraViewportManager.RerenderLayout();
        }

        public void UpdateLayerVisibility(EntityType type, bool visibility)
        {
            if (_geometryLayers == null) return;
            var layer = _geometryLayers.FirstOrDefault(layer => layer.Type == type);
            if (layer == null) return;

            _auraViewportManager.UpdateLayerVisibility(
                type.ToString(), visibility, _isInCodeView);
        }

        /// <summary>
        /// Visibility is expressed as alpha, 255 or 0, on the style colour rather than through an
        /// entity flag. The flag is also written to PrintSimLayers, so a later UpdatePrintSimLayers
        /// keeps it. PrintSimLayers must be non-null here.
        /// </summary>
        public void UpdateSimTypeVisibility(string blockTypeStr, bool visibility)
        {
            if (PrintSimulationMesh == null) return;
            var newColor = Color.FromArgb(visibility ? TRANSPARENCY : 0,
                PrintSimulationMesh.GetStyleColor(blockTypeStr));
            PrintSimulationMesh.SetStyleColor(blockTypeStr, newColor);
            PrintSimLayers[blockTypeStr] = visibility;
            _auraViewportManager.RerenderLayout();
        }

        /// <summary>
        /// Applies only to names listed in _blockLayers, matched by their Name property. The
        /// current code-view flag is passed along to the viewport manager.
        /// </summary>
        public void UpdateLayerVisibility(string layerName, bool visibility)
        {
            if (_blockLayers == null) return;
            var layer = _blockLayers.FirstOrDefault(layer => layer.Name == layerName);
            if (layer == null) return;

            _auraViewportManager.UpdateLayerVisibility(
                layerName, visibility, _isInCodeView);
        }

        public void UpdateEntityVisibility(Entity entity, bool isVisible)
        {
            entity.Visible = isVisible;
            _auraViewportManager.RerenderLayout();
        }

        public void UpdateNozzleVisibility(bool isVisible)
        {
            _nozzleMesh.Visible = isVisible;
            _auraViewportManager.RerenderLayout();
        }

        public void CreateLayers((string, Color)[] layers)
        {
            foreach (var layerInfo in layers)
            {
                _auraViewportManager.AddLayer(new Layer(layerInfo.Item1, layerInfo.Item2));
            }
        }

        /// <summary>
        /// Each viewport layer is named by the entity's Type string and created with opaque colour
        /// and the entity's initial visibility. The list is stored after all layers are added.
        /// </summary>
        public void CreateBlockLayers(List<LayerCodeEntity> blockLayers)
        {
            foreach (var layer in blockLayers)
            {
                var color = Color.FromArgb(TRANSPARENCY, layer.Color.R,
                    layer.Color.G, layer.Color.B);
                Layer newLayer = new(layer.Type.ToString(), color)
                {
                    Visible = layer.Visibility,
                };
                _auraViewportManager.AddLayer(newLayer);
            }

            _blockLayers = blockLayers;
        }

        /// <summary>
        /// Queues the conversion on the viewport manager's worker instead of running it here. Both
        /// fill methods use the same INIT_CODE_VIEWER worker type.
        /// </summary>
        public void FillCodeEntities(
            List<IPrintLayer> printLayers, List<PPBlock> blocks)
        {
            var workUnit = new CodeViewerWorkUnit(
                printLayers, blocks);
            _auraViewportManager.AddWorkUnit(workUnit, WorkerType.INIT_CODE_VIEWER);
        }

        public void FillGCodeEntities(List<PPBlock> blocks)
        {
            var workUnit = new GroupCodeBlocksWorkUnit(blocks);
            _auraViewportManager.AddWorkUnit(workUnit, WorkerType.INIT_CODE_VIEWER);
        }

        /// <summary>
        /// Rebuilds all per-layer state for a new slicing result. It flattens macro layers into
        /// micro layers, fills _layerDataDict, and then adds geometry and code-block entities. Only
        /// the set that matches the mode starts visible.
        /// </summary>
        public void SetVisualData(List<MacroLayerVisualData> slicedDataForVisualization, BlockModes mode)
        {
            var lockC = new object();

            var isInBlockMode = mode == BlockModes.BLOCKS;
            // Moves the arrow by the vector from its last simulated position back to the origin.
            // RenderSimulation's relative moves then start again from the creation position. For
            // example, a last position of (10, 5, 2) gives a move of (−10, −5, −2).
            if (_nozzleLatestPosition != null)
            {
                _nozzleMesh.Translate(new Vector3D(_nozzleLatestPosition, new Point3D(0, 0, 0)));
            }

            _nozzleLatestPosition = null;
            _layerDataDict = new ConcurrentDictionary<int, FastCheckLayerData>();
            _microLayersVisualData = slicedDataForVisualization.SelectMany(macroLayer => macroLayer.MicroLayers).ToList();

            // we init at 1 because all unsliced layers will be made visible
            StartLayerBeforeMove = 1;
            EndLayerBeforeMove = _microLayersVisualData.Count;

            // Every iteration takes the same lock. The GetAllGeometryToolpaths calls and
            // dictionary writes therefore run one at a time even though the loop is parallel.
            Parallel.ForEach(_microLayersVisualData, layer =>
            {
                lock (lockC)
                {
                    var geometries = layer.GetAllGeometryToolpaths();
                    // A repeated MicroLayerIndex overwrites the earlier entry, so the dictionary
                    // holds one entry per distinct index.
                    _layerDataDict[layer.MicroLayerIndex] = new FastCheckLayerData
                    {
                        LayerNum = layer.MicroLayerIndex,
                        GeometryTpList = geometries,
                        NonMotionList = layer.CodeBlockNonMotionList.BlockReferenceList
                    };
                }
            });

            // Geometry is visible in geometry mode and code blocks in block mode. Each entity is
            // added once, and later mode switches only toggle visibility.
            AddGeometryEntities(!isInBlockMode);
            AddCodeBlockEntities(isInBlockMode);
            _auraViewportManager.RegenEntities();
        }

        /// <summary>
        /// Extrudes the simulation up to currentMotion within the given layer range. When
        /// highlighting, it moves the nozzle to that motion's end point. SimToolpath is set
        /// together with PrintSimulationMesh, so it is non-null inside this branch. currentMotion
        /// must be a valid index into its MotionList.
        /// </summary>
        public void RenderSimulation(bool highlightMotion, int currentMotion, int minLayer, int maxLayer)
        {
            if (PrintSimulationMesh != null)
            {
                PrintSimulationMesh.ExtrudeTo(currentMotion, highlightMotion, minLayer, maxLayer);
                if (highlightMotion)
                {
                    var nozzlePosition = SimToolpath.MotionList[currentMotion].EndPoint;
                    // Translation is incremental. On the first call the full end point is used as
                    // the offset from the creation position, and after that only the change from
                    // the last position. For example, moving from (1, 0, 0) to (3, 1, 0)
                    // translates by (2, 1, 0).
                    var diff = (_nozzleLatestPosition != null
                        ? (nozzlePosition - _nozzleLatestPosition)
                        : nozzlePosition).AsVector;
                    _nozzleLatestPosition = nozzlePosition;
                    _nozzleMesh.Translate(diff);
                    _nozzleMesh.Regen(0);
                }

                if (_nozzleMesh != null)
                    _nozzleMesh.Visible = highlightMotion;
            }

            _auraViewportManager.RerenderLayout();
        }

        /// <summary>
        /// Shows the non-motion block references of layers whose key lies in the inclusive range
        /// and hides all others. With min 3 and max 5, only layers 3, 4 and 5 show their markers.
        /// </summary>
        public void RenderBlockReferences(int minLayer, int maxLayer)
        {
            foreach (var dictEntry in _layerDataDict)
            {
                if (!(dictEntry.Key >= minLayer && dictEntry.Key <= maxLayer))
                {
                    foreach (var blockRef in dictEntry.Value.NonMotionList)
                    {
                        blockRef.Visible = false;
                    }

                    continue;
                }

                foreach (var blockRef in dictEntry.Value.NonMotionList)
                {
                    blockRef.Visible = true;
                }
            }

            _auraViewportManager.RerenderLayout();
        }

        /// <summary>
        /// True when any motion interval in any micro layer carries the style named after
        /// BlockType.Fiber. SetVisualData must run first.
        /// </summary>
        public bool HasAnyFiber()
        {
            return _microLayersVisualData.SelectMany(layer =>
                    layer.MotionIntervalList.Where(s => s.StyleName == BlockType.Fiber.ToString()))
                .Any();
        }

        /// <summary>
        /// Returns 0 when no micro layer has the index, which a caller cannot tell apart from a
        /// layer at height 0.
        /// </summary>
        public double GetMicroLayerHeight(int index)
        {
            var layer = _microLayersVisualData.FirstOrDefault(layer => layer.MicroLayerIndex == index);
            if (layer != null)
            {
                return layer.ZHeightInMm;
            }

            return 0;
        }

        /// <summary>
        /// The nozzle is shown here even before any simulation step has moved it.
        /// </summary>
        public void SwitchToBlocks()
        {
            ChangeBlocksVisibility(true);
            ChangeGeometriesVisibility(false);
            if (PrintSimulationMesh != null) PrintSimulationMesh.Visible = true;
            _nozzleMesh.Visible = true;
            _auraViewportManager.RerenderLayout();
        }

        public void SwitchToGeometry()
        {
            ChangeBlocksVisibility(false);
            ChangeGeometriesVisibility(true);
            if (PrintSimulationMesh != null) PrintSimulationMesh.Visible = false;
            _nozzleMesh.Visible = false;
            _auraViewportManager.RerenderLayout();
        }

        /// <summary>
        /// Makes hidden entities visible in list order. It stops at the first entity that is
        /// already visible, so entities after it keep their current state. After a full hide, the
        /// whole list is walked.
        /// </summary>
        private static void ShowEntities(IEnumerable<Entity> entities)
        {
            if (entities == null)
            {
                return;
            }

            foreach (var item in entities)
            {
                if (item.Visible)
                {
                    break;
                }

                item.Visible = true;
            }
        }

        /// <summary>
        /// Hides every visible entity in the list. Entities that are already hidden are skipped
        /// without being touched.
        /// </summary>
        private static void HideEntities(IEnumerable<Entity> entities)
        {
            if (entities == null)
            {
                return;
            }

            foreach (var item in entities)
            {
                if (!item.Visible)
                {
                    continue;
                }

                item.Visible = false;
            }
        }

        private void HideAllGeometryEntities()
        {
            ChangeGeometriesVisibility(false);
        }

        /// <summary>
        /// Range-mode update for geometry. Only the layers between the old and new start, and
        /// between the old and new end, are toggled. A full pass over all layers runs only when
        /// neither bound's layer index changed.
        /// </summary>
        public void UpdateRangeModeForGeometry(LayerIndexAndHeightInMm startFinal,
            LayerIndexAndHeightInMm endFinal)
        {
            // The diff is positive when the start bound moved up. For example, moving from 3 to 5
            // gives 2.
            var startLayerDiff = GetRealStartMoveDiff(startFinal.LayerIndex);
            var endLayerDiff = GetRealEndMoveDiff(endFinal.LayerIndex);

            var layersRendered = false;

            if (startLayerDiff != 0)
            {
                RenderChangedStartLayersForGeometry(startFinal.LayerIndex, startLayerDiff);
                layersRendered = true;
            }

            if (endLayerDiff != 0)
            {
                RenderChangedEndLayersForGeometry(endFinal.LayerIndex, endLayerDiff);
                layersRendered = true;
            }


            // no change to layers
            // must have changed the mm due to a x,y movemement
            if (!layersRendered)
            {
                RenderAllLayersForGeometry(startFinal.LayerIndex, endFinal.LayerIndex);
            }

            _auraViewportManager.RerenderLayout(true);
        }
        
        private int GetRealStartMoveDiff(int startFinalIndex)
        {
            // The weird behaviour is because we return 1 if the final layer is 1
            // We are also setting the max range stepper value as 1 when there is only 1 layer
            // For example, we could move the start layer to the end layer (ie. start=6 --> end=6)
            // This should actually return 0 (no change), but it will return 1 because that is the minimum final layer (see above comments)
            if (startFinalIndex == 1 && StartLayerBeforeMove == 0)
            {
                return 0;
            }

            return startFinalIndex - StartLayerBeforeMove;
        }

        private int GetRealEndMoveDiff(int endFinalIndex)
        {
            var lastLayerNum = _microLayersVisualData.LastOrDefault()?.MicroLayerIndex;

            // The weird behaviour is because we set the min range stepper value as 2 when there is >1 layer
            // For example, we could move the start layer to the end layer (ie. end=5 --> end=5)
            // This should actually return 0 (no change), but it will return 2 because that is the minimum final layer (see above comments)
            if (endFinalIndex == lastLayerNum && EndLayerBeforeMove == 0)
            {
                return 0;
            }

            return endFinalIndex - EndLayerBeforeMove;
        }


        /// <summary>
        /// A positive diff hides the layers the start bound left behind. From 3 to 5, start is 3
        /// and end is 5, so layers 3 and 4 are hidden. A negative diff, such as 5 to 3, walks from
        /// 4 down to 3 and shows those layers. Every visited index must exist in _layerDataDict, or
        /// the indexer throws.
        /// </summary>
        private void RenderChangedStartLayersForGeometry(int startLayerFinal, int layerDiff)
        {
            var showTps = layerDiff > 0;

            var start = startLayerFinal - layerDiff;
            var end = startLayerFinal;


            if (showTps)
            {
                for (var layerNum = start; layerNum < end; ++layerNum)
                {
                    HideEntities(_layerDataDict[layerNum].GeometryTpList);
                }
            }
            else
            {
                for (var layerNum = start - 1; layerNum >= end; --layerNum)
                {
                    ShowEntities(_layerDataDict[layerNum].GeometryTpList);
                }
            }
        }

        /// <summary>
        /// A negative diff means the end bound moved down. From 10 to 7, end is 10, and layers 10,
        /// 9 and 8 are hidden. A positive diff, such as 7 to 10, shows layers 7 through 10. Layer 7
        /// is included, but ShowEntities returns at once if its list is already visible.
        /// </summary>
        private void RenderChangedEndLayersForGeometry(int endLayerFinal, int layerDiff)
        {
            var hideTps = layerDiff < 0;

            var start = endLayerFinal;
            var end = endLayerFinal - layerDiff;


            if (hideTps)
            {
                for (var layerNum = end; layerNum > start; --layerNum)
                {
                    HideEntities(_layerDataDict[layerNum].GeometryTpList);
                }
            }
            else
            {
                for (var layerNum = end; layerNum <= start; ++layerNum)
                {
                    ShowEntities(_layerDataDict[layerNum].GeometryTpList);
                }
            }
        }

        /// <summary>
        /// Shows each layer whose key is inside the inclusive range and hides each layer outside
        /// it, visiting every dictionary entry.
        /// </summary>
        private void RenderAllLayersForGeometry(int startLayer, int endLayer)
        {
            foreach (var dictEntry in _layerDataDict)
            {
                if (dictEntry.Key >= startLayer && dictEntry.Key <= endLayer)
                {
                    ShowEntities(dictEntry.Value.GeometryTpList);
                }
                else
                {
                    HideEntities(dictEntry.Value.GeometryTpList);
                }
            }
        }

        /// <summary>
        /// Everything is hidden first, so ShowEntities then reveals the selected layer's whole
        /// list. The index must be a key in _layerDataDict.
        /// </summary>
        public void UpdateOneLayerForGeometry(LayerIndexAndHeightInMm selectedlayer)
        {
            HideAllGeometryEntities();
            ShowEntities(_layerDataDict[selectedlayer.LayerIndex].GeometryTpList);
            _auraViewportManager.RerenderLayout();
        }

        #region View Composition for Code

        /// <summary>
        /// Saves the current selection and visible meshes before deselecting and hiding everything,
        /// so ExitViewCode can restore them. It turns light number 5 off and removes the platform
        /// frame and shadows for the code view.
        /// </summary>
        public void EnterViewCode()
        {
            _isInCodeView = true;
            _selectedMeshModels = _auraViewportManager.GetSelectedMeshEntityList();
            _visibleMeshModels = _auraViewportManager.GetVisibleMeshEntityList();
            _auraViewportManager.SetLightsStatus(5, false);
            _auraViewportManager.GoToNonStandardView();
            _auraViewportManager.DeselectAllItems();
            _auraViewportManager.DeselectAllMasks();
            _auraViewportManager.SetVisibilityForAll(false);
            _auraViewportManager.RemovePlatformFrame();
            _auraViewportManager.DoShadows(false);
        }

        /// <summary>
        /// Reverses EnterViewCode. It reapplies visibility first, then selection, from the lists
        /// captured on entry. Then it hides the nozzle and restores light 5, the standard view, the
        /// platform frame and shadows.
        /// </summary>
        public void ExitViewCode()
        {
            _isInCodeView = false;
            if (_visibleMeshModels != null && _visibleMeshModels.Any())
            {
                foreach (var m in _visibleMeshModels)
                {
                    _auraViewportManager.SetVisibility(m, true);
                }
            }

            if (_selectedMeshModels != null && _selectedMeshModels.Any())
            {
                foreach (var m in _selectedMeshModels)
                {
                    _auraViewportManager.SetSelection(m, true);
                }
            }

            if (_nozzleMesh.Visible)
            {
                _nozzleMesh.Visible = false;
            }

            _auraViewportManager.SetLightsStatus(5, true);
            _auraViewportManager.GoToStandardView();
            _auraViewportManager.CreatePlatformFrame();
            _auraViewportManager.DoShadows(true);
        }

        #endregion

        #endregion

        #region Private methods

        /// <summary>
        /// Marks every entity non-selectable and sets its visibility in parallel. Toolpaths are
        /// regenerated at 0.1 tolerance. The whole range is handed to the viewport only after the
        /// parallel loop has finished.
        /// </summary>
        private void AddEntities(IEnumerable<Entity> entities, bool isVisible)
        {
            if (entities == null)
            {
                return;
            }

            Parallel.ForEach(entities, entity =>
            {
                entity.Selectable = false;
                entity.Visible = isVisible;
                if (entity is Toolpath)
                {
                    entity.Regen(0.1f);
                }
            });

            _auraViewportManager.AddEntityRange(entities);
        }
        
        /// <summary>
        /// Counts intervals whose first motion does not directly follow the previous interval's
        /// last motion, and writes the count to the console. The first interval only seeds
        /// lastMotion. For example, intervals [0..4] and [6..9] give a count of 1.
        /// </summary>
        private void CheckIfLinesAreConsective(PrintSimulationMesh.MotionInterval[] intervals)
        {
            var lastMotion = 0;
            var isSequenced = true;
            var missingMotion = new List<PrintSimulationMesh.MotionInterval>();
            foreach (var item in intervals)
            {
                if (isSequenced)
                {
                    lastMotion = item.Motions.End;
                    isSequenced = false;
                    continue;
                }

                if (item.Motions.Start != lastMotion + 1)
                {
                    missingMotion.Add(item);
                }

                lastMotion = item.Motions.End;
            }

            Console.WriteLine(missingMotion.Count);
        }
        
        /// <summary>
        /// Counts motions whose start point differs from the previous motion's end point, and
        /// writes the count to the console. motions.First() throws on an empty array. The caller
        /// passes a non-empty array.
        /// </summary>
        private void CheckIfItemsAreInCorrectLayer(Toolpath.Motion[] motions)
        {
            var isFirst = true;
            var lastLayer = 0;
            var lastMotion = motions.First();
            var lasEndPosition = lastMotion.EndPoint;
            var missingDict = new Dictionary<Toolpath.Motion, Toolpath.Motion>();
            foreach (var t in motions)
            {
                if (isFirst)
                {
                    isFirst = false;
                    continue;
                }

                if (t.PrintLayer > lastLayer)
                {
                    lastLayer = t.PrintLayer;
                }

                if (t.StartPoint != lasEndPosition)
                {
                    missingDict.Add(lastMotion, t);
                }

                lastMotion = t;
                lasEndPosition = t.EndPoint;
            }

            Console.WriteLine(missingDict.Count);
        }
        
        /// <summary>
        /// Throws when a motion is neither linear nor circular, or when the print layer changes to
        /// anything other than the next layer. Both a skip and a decrease count. For layers 0, 0,
        /// 1, 1, 2 the intervals are [0, 1], [2, 3] and [4, 4].
        /// </summary>
        private void CheckIfToolpathIsValid(Toolpath tp)
        {
            if (tp.MotionList.Count <= 0)
            {
                return;
            }

            // The array size is taken from the last motion's layer. This assumes layers start at 0
            // and rise by one, which the loop checks.
            var numLayers = tp.MotionList.Last().PrintLayer + 1;

            var motionsByLayer = new IntInterval[numLayers];
            var currentPrintLayer = 0;
            // we know there's at least one move, so this assignment is safe
            var startIndex = 0;

            for (var i = 0; i < tp.MotionList.Count; ++i)
            {
                var m = tp.MotionList[i];
                if (m is not Toolpath.LinearMotion && m is not Toolpath.CircularMotion)
                {
                    throw new Exception(
                        m.CodeLine + ": Motion is not a supported type (must be LinearMotion or CircularMotion).");
                }

                var layer = m.PrintLayer;
                if (layer != currentPrintLayer)
                {
                    // layers should change in order
                    if (layer != currentPrintLayer + 1)
                    {
                        throw new EyeshotException(
                            $"Print layer - {(currentPrintLayer + 1)} is expected instead of {layer} for motion at line - [{m.CodeLine}].");
                    }

                    // the previous layer has ended
                    // it ends where the current move STARTED, because that's the definition of the (end, exclusive) interval
                    motionsByLayer[currentPrintLayer] = new IntInterval(startIndex, i - 1);

                    currentPrintLayer = layer;
                    startIndex = i;
                }
            }

            // don't forget at the end to wrap it off
            motionsByLayer[currentPrintLayer] = new IntInterval(startIndex, tp.MotionList.Count - 1);
        }

        /// <summary>
        /// Builds the print simulation from the linear motions of every micro layer. Circular
        /// motions are filtered out. It then adds all non-motion block references with the
        /// requested visibility.
        /// </summary>
        private void AddCodeBlockEntities(bool isVisible)
        {
            var allIntervalList = _microLayersVisualData.SelectMany(layer => layer.MotionIntervalList)
                .ToArray();
            var linearMotions = _microLayersVisualData.SelectMany(layer => layer.Motions)
                .Where(motion => motion is Toolpath.LinearMotion).ToArray();

            // Without linear motions, no toolpath or simulation mesh is built in this call.
            if (!linearMotions.Any())
            {
                // If there are no toolpath geometries to render, then just render the block references instead
                var blockRefs = _microLayersVisualData.SelectMany(layer => layer.CodeBlockNonMotionList.BlockReferenceList)
                    .ToList();
                blockRefs.ForEach(blockRef => blockRef.Visible = isVisible);
                _auraViewportManager.AddEntityRange(blockRefs);
                return;
            }

            // The new toolpath is stored so RenderSimulation can read nozzle end points by motion
            // index.
            SimToolpath = new Toolpath(linearMotions, 0);
            
            
            CheckIfLinesAreConsective(allIntervalList);
            CheckIfItemsAreInCorrectLayer(linearMotions);

            // Throws on unsupported motion types or out-of-order layers. In that case the
            // simulation mesh and block references below are not added.
            CheckIfToolpathIsValid(SimToolpath);

            // Styles must already hold a colour for each style name, since the mesh is built from
            // it. Plane.XY and 0.05 are passed straight to the mesh constructor.
            PrintSimulationMesh = new PrintSimulationMesh(SimToolpath, allIntervalList, Styles, Plane.XY, 0.05f)
            {
                Selectable = false,
                Visible = isVisible
            };


            _auraViewportManager.AddEntity(PrintSimulationMesh, BlockType.Nozzle.ToString());
            var blockReferences = _microLayersVisualData.SelectMany(layer => layer.CodeBlockNonMotionList.BlockReferenceList)
                .ToList();
            blockReferences.ForEach(blockRef => blockRef.Visible = isVisible);
            _auraViewportManager.AddEntityRange(blockReferences);
            // Must run after the mesh exists, because UpdatePrintSimLayers returns early while
            // PrintSimulationMesh is null.
            UpdatePrintSimLayers();
        }

        private void AddGeometryEntities(bool isVisible)
        {
            foreach (var dictEntry in _layerDataDict)
            {
                AddEntities(dictEntry.Value.GeometryTpList, isVisible);
            }
        }

        /// <summary>
        /// Applies to every layer in the dictionary, regardless of the current range, using the
        /// early-stopping show and full hide.
        /// </summary>
        private void ChangeGeometriesVisibility(bool isVisible)
        {
            foreach (var entities in _layerDataDict.Values.Select(v => v.GeometryTpList))
            {
                if (isVisible)
                {
                    ShowEntities(entities);
                    continue;
                }

                HideEntities(entities);
            }
        }

        private void ChangeBlocksVisibility(bool isVisible)
        {
            foreach (var entities in _layerDataDict.Values.Select(v => v.NonMotionList))
            {
                if (isVisible)
                {
                    ShowEntities(entities);
                    continue;
                }

                HideEntities(entities);
            }
        }

        /// <summary>
        /// Removes each layer by name and then clears the list. Because this is the caller's list
        /// instance, the caller's copy also ends up empty. Later update calls find no types and do
        /// nothing.
        /// </summary>
        public void DisposeGeometryLayers()
        {
            if (_geometryLayers == null) return;
            foreach (var layer in _geometryLayers)
            {
                _auraViewportManager.RemoveLayer(layer.Name);
            }

            _geometryLayers.Clear();
            _auraViewportManager.RerenderLayout(true);
        }

        public void DisposeBlockLayers()
        {
            if (_blockLayers == null) return;
            foreach (var layer in _blockLayers)
            {
                _auraViewportManager.RemoveLayer(layer.Name);
            }

            _blockLayers.Clear();
            _auraViewportManager.RerenderLayout(true);
        }

        /// <summary>
        /// A value type, so reading it from the dictionary copies the struct. The lists inside are
        /// shared references, so visibility changes made through them reach the real entities.
        /// </summary>
        public struct FastCheckLayerData
        {
            public int LayerNum { get; set; }
            public List<Toolpath> GeometryTpList { get; set; }
            public List<BlockReference> NonMotionList { get; set; }
        }

        /// <summary>
        /// Converts the 1-based micro-layer index to the mesh's 0-based layer. It returns 0 for
        /// index 0 or below, or before a simulation exists.
        /// </summary>
        public int GetStepsCount(int microLayerIndex)
        {
            if (PrintSimulationMesh == null || microLayerIndex <= 0)
            {
                return 0;
            }

            return PrintSimulationMesh.LayerStepsCount(microLayerIndex - 1);
        }

        /// <summary>
        /// Both inputs are 1-based. The result is the absolute motion index. For example, layer 3
        /// whose interval starts at 120, with currentStep 4, gives 120 + 4 − 1 = 123. An index past
        /// MotionsByLayer throws.
        /// </summary>
        public int GetCurrentStepIndex(int microLayerIndex, int currentStep)
        {
            if (PrintSimulationMesh == null || microLayerIndex <= 0 || currentStep <= 0)
            {
                // The program is being called too soon
                return -1;
            }

            var micoLayerInterval = PrintSimulationMesh.MotionsByLayer[microLayerIndex - 1];
            var currentStepIndex = micoLayerInterval.Start + currentStep - 1;
            return currentStepIndex;
        }

        #endregion
    }
}
