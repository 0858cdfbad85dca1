using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Aura.CORE;
using Aura.GuiModels.Enums;
using Aura.ViewModels.DictionariesForVMs;
using Cyrinia.Aura.Models.Enums;
using Cyrinia.SettingsDB.Models;
using devDept;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;

namespace Aura.Managers
{
    /// <summary>
    /// What the managers do to the viewport: the models and masks on the plate, their materials, selection and placing,
    /// the object manipulator, layers and blocks of the code viewer, and the work units (model reading, layup layers,
    /// code viewer data) it runs. Models read by a LOAD_MODEL work unit come back through <see cref="ModelsAdded"/>.
    /// </summary>
    public class AuraViewportManager
    {
        private const string ModelLayerName = "Models";
        private const string PlatformLayerName = "Platform";
        private static readonly Color StandardModelColor = Color.FromArgb(255, 0xA3, 0xA3, 0xA3);

        private readonly AuraViewportLayout _layout;
        private readonly ISettingsManager _settingsManager;
        private readonly ISessionModel _session;
        private readonly List<Entity> _partEntities = new List<Entity>();
        private readonly List<Entity> _maskEntities = new List<Entity>();
        private readonly List<EntityModel> _importedModels = new List<EntityModel>();
        private readonly Dictionary<WorkUnit, WorkerType> _workTypes = new Dictionary<WorkUnit, WorkerType>();
        private readonly bool[] _lights = { true, true, true, true, true, true, true, true };
        private IList<Entity> _manipulatedEntities = new List<Entity>();
        private Entity _platformFrame;

        /// <summary>Models read from files (one list per LOAD_MODEL work unit, empty when the file could not be read).</summary>
        public event EventHandler<List<EntityModel>> ModelsAdded;

        /// <summary>Visible models that stick out of the printer's build volume (after the last <see cref="CheckIntersections"/>).</summary>
        public List<Entity> EntitiesOutOfTable { get; } = new List<Entity>();

        public bool IsStandardView { get; private set; } = true;

        public bool ShadowsOn { get; private set; } = true;

        /// <summary>What the object manipulator is set up for: Resize, Rotate, RotateEmpty or Shift.</summary>
        public string ManipulatorMode { get; private set; }

        public AuraViewportManager(AuraViewportLayout layout, ISettingsManager settingsManager, ISessionModel session)
        {
            _layout = layout;
            _settingsManager = settingsManager;
            _session = session;
            _layout.WorkCompleted += OnWorkEnded;
            _layout.WorkFailed += OnWorkEnded;
            AddLayer(new Layer(ModelLayerName, StandardModelColor));
            CreatePlatformFrame();
        }

        #region Entities

        /// <summary>The mesh of an entity (the readers give meshes); null for anything else.</summary>
        public static Mesh GetMesh(Entity entity)
        {
            return entity as Mesh;
        }

        public Layer GetFirstLayer() => _layout.Layers[0];

        public string GetModelLayerName() => ModelLayerName;

        public void AddPartEntity(Entity entity)
        {
            entity.LayerName = ModelLayerName;
            _partEntities.Add(entity);
            _layout.Entities.Add(entity);
            RerenderLayout();
        }

        public void RemoveModelEntity(Entity entity)
        {
            _partEntities.Remove(entity);
            _importedModels.RemoveAll(a => a.Entity == entity);
            _layout.Entities.Remove(entity);
            RerenderLayout();
        }

        public void AddMaskEntity(EntityModel mask, int layerIndex, bool visible)
        {
            mask.Entity.LayerName = ModelLayerName;
            _maskEntities.Add(mask.Entity);
            _layout.Entities.Add(mask.Entity);
            SetEntityColor(mask, layerIndex, visible);
        }

        public void RemoveMaskEntity(Entity entity)
        {
            _maskEntities.Remove(entity);
            _layout.Entities.Remove(entity);
            RerenderLayout();
        }

        /// <summary>Adds entities on a layer (the section curves of the layup mode).</summary>
        public void AddModelEntity(EntityList entities, string layerName)
        {
            foreach (Entity entity in entities)
            {
                entity.LayerName = layerName;
                _layout.Entities.Add(entity);
            }
        }

        public void RemoveModelEntities(List<Entity> entities)
        {
            entities.ForEach(a => _layout.Entities.Remove(a));
            RerenderLayout();
        }

        public void AddEntity(Entity entity, string layerName)
        {
            entity.LayerName = layerName;
            _layout.Entities.Add(entity);
        }

        public void AddEntityRange(IEnumerable<Entity> entities)
        {
            _layout.Entities.AddRange(entities);
            RerenderLayout();
        }

        public void AddTempEntities(List<Entity> entities)
        {
            _layout.TempEntities.AddRange(entities);
        }

        public void AddBlock(Block block)
        {
            if (_layout.Blocks.Contains(block.Name))
            {
                _layout.Blocks.Remove(block.Name);
            }

            _layout.Blocks.Add(block);
        }

        public void AddLayer(Layer layer)
        {
            RemoveLayer(layer.Name);
            _layout.Layers.Add(layer);
        }

        public void RemoveLayer(string layerName)
        {
            if (_layout.Layers.Contains(layerName))
            {
                _layout.Layers.Remove(layerName);
            }
        }

        public void RemoveLayer(Layer layer) => RemoveLayer(layer.Name);

        public void UpdateLayerColor(string layerName, Color color)
        {
            if (_layout.Layers.Contains(layerName))
            {
                _layout.Layers[layerName].Color = color;
            }
        }

        public void UpdateLayerVisibility(string layerName, bool visibility, bool isInCodeView)
        {
            if (_layout.Layers.Contains(layerName))
            {
                _layout.Layers[layerName].Visible = visibility;
            }

            RerenderLayout();
        }

        public void RegenEntities()
        {
            foreach (Entity entity in _layout.Entities)
            {
                entity.Regen(0.1);
            }
        }

        public void RerenderLayout(bool regen = false)
        {
            if (regen)
            {
                RegenEntities();
            }

            _layout.Invalidate();
        }

        public void SaveToStl(Entity entity, string path)
        {
            using var stream = new FileStream(path, FileMode.Create, FileAccess.Write);
            var writeParams = new WriteParams(new List<Entity> { entity }, _layout.Layers, _layout.Blocks, false);
            new WriteSTL(writeParams, stream, false).DoWork();
        }

        #endregion

        #region Visibility, selection, materials

        public void SetVisibility(Entity entity, bool visible)
        {
            entity.Visible = visible;
            RerenderLayout();
        }

        public void SetVisibilityForAll(bool visible)
        {
            _partEntities.Concat(_maskEntities).ToList().ForEach(a => a.Visible = visible);
            RerenderLayout();
        }

        public void SetSelection(Entity entity, bool selected)
        {
            entity.SetSelection(selected);
            RerenderLayout();
        }

        public void SetSelection(EntityAssembly assembly, bool selected) => SetSelection(assembly.EntityModel.Entity, selected);

        public void SetMaskSelection(Entity entity, bool selected)
        {
            if (selected)
            {
                entity.Visible = true;
            }

            SetSelection(entity, selected);
        }

        public void DeselectAllItems() => _partEntities.ForEach(a => a.SetSelection(false));

        public void DeselectAllMasks() => _maskEntities.ForEach(a => a.SetSelection(false));

        public List<Entity> GetSelectedMeshEntityList() => _partEntities.Where(a => a is Mesh && a.Selected).ToList();

        public List<Entity> GetVisibleMeshEntityList() => _partEntities.Concat(_maskEntities).Where(a => a is Mesh && a.Visible).ToList();

        public void SetStandardMaterialForEntity(Entity entity)
        {
            entity.ColorMethod = colorMethodType.byEntity;
            entity.Color = StandardModelColor;
        }

        public void SetMaterialToEntity(Entity entity, MaterialTypes material)
        {
            int alpha = material switch
            {
                MaterialTypes.TRANSPARENT => 120,
                MaterialTypes.ULTRA_TRANSPARENT => 40,
                _ => 255
            };
            entity.ColorMethod = colorMethodType.byEntity;
            entity.Color = Color.FromArgb(alpha, entity.Color.IsEmpty ? StandardModelColor : entity.Color);
        }

        /// <summary>A mask takes the colour of its layer and is shown or hidden.</summary>
        public void SetEntityColor(EntityModel mask, int layerIndex, bool visible)
        {
            (Color color, Color _) = Dictionaries.LayerColors[Math.Abs(layerIndex) % Dictionaries.LayerColors.Count];
            mask.Color = color;
            mask.Entity.ColorMethod = colorMethodType.byEntity;
            mask.Entity.Color = Color.FromArgb(120, color);
            mask.Entity.Visible = visible;
            RerenderLayout();
        }

        public void SetLightsStatus(int index, bool on)
        {
            if (index >= 0 && index < _lights.Length)
            {
                _lights[index] = on;
            }
        }

        public void DoShadows(bool on) => ShadowsOn = on;

        public void GoToStandardView() => IsStandardView = true;

        public void GoToNonStandardView() => IsStandardView = false;

        public void Focus() => _layout.Focus();

        #endregion

        #region The plate

        private double TableWidth => _session.Printer?.AreaSizeX.Total ?? 0;

        private double TableLength => _session.Printer?.AreaSizeY.Total ?? 0;

        private double TableHeight => _session.Printer?.AreaSizeZ.Total ?? 0;

        public void CreatePlatformFrame()
        {
            RemovePlatformFrame();
            _platformFrame = new LinearPath(new List<Point3D>
            {
                new Point3D(0, 0, 0), new Point3D(TableWidth, 0, 0), new Point3D(TableWidth, TableLength, 0),
                new Point3D(0, TableLength, 0), new Point3D(0, 0, 0)
            })
            {
                LayerName = PlatformLayerName,
                Selectable = false
            };
            AddLayer(new Layer(PlatformLayerName, Color.Black));
            _layout.Entities.Add(_platformFrame);
        }

        public void RemovePlatformFrame()
        {
            if (_platformFrame != null)
            {
                _layout.Entities.Remove(_platformFrame);
                _platformFrame = null;
            }
        }

        /// <summary>Checks the visible models for collisions (when the preference asks) and for leaving the build volume.</summary>
        public void CheckIntersections()
        {
            EntitiesOutOfTable.Clear();
            List<Entity> visible = _partEntities.Where(a => a.Visible).ToList();
            if (_settingsManager.CheckCollisions)
            {
                var collisionDetection = new MyCollisitionDetection(visible, _layout.Blocks, _session);
                collisionDetection.DoWork();
            }

            if (_session.Printer == null)
            {
                return;
            }

            const double tolerance = 0.001;
            EntitiesOutOfTable.AddRange(visible.Where(a =>
                a.BoxMin.X < -tolerance || a.BoxMin.Y < -tolerance || a.BoxMin.Z < -tolerance ||
                a.BoxMax.X > TableWidth + tolerance ||
                a.BoxMax.Y > TableLength + tolerance ||
                a.BoxMax.Z > TableHeight + tolerance));
            RerenderLayout();
        }

        public void MoveEntityOnDeltaZ(Entity entity, double deltaZ)
        {
            entity.Translate(new Vector3D(0, 0, deltaZ));
        }

        /// <summary>Moves the entity so that the middle of its box's bottom is at the position.</summary>
        public void ShiftBoxToPosition(Entity entity, Point3D position)
        {
            entity.Translate(new Vector3D(
                position.X - (entity.BoxMin.X + entity.BoxSize.X / 2),
                position.Y - (entity.BoxMin.Y + entity.BoxSize.Y / 2),
                position.Z - entity.BoxMin.Z));
            entity.Regen();
        }

        public void PutEntityOnTable(Entity entity)
        {
            MoveEntityOnDeltaZ(entity, -entity.BoxMin.Z);
            RerenderLayout();
        }

        /// <summary>Puts the model on the plate; its masks move with it.</summary>
        public void PutEntityOnTable(EntityAssembly assembly)
        {
            double deltaZ = -assembly.EntityModel.Entity.BoxMin.Z;
            MoveEntityOnDeltaZ(assembly.EntityModel.Entity, deltaZ);
            foreach (MaskRuleExt mask in assembly.MaskRulesExt)
            {
                MoveEntityOnDeltaZ(mask.EntityModel.Entity, deltaZ);
            }

            RerenderLayout();
        }

        /// <summary>Moves the model to the middle of the plate; its masks move with it.</summary>
        public void PutEntityAndMasksToTableCenter(Entity entity, List<Entity> masks)
        {
            MoveToTableCenter(new List<Entity> { entity }, masks, TableWidth, TableLength);
        }

        /// <summary>After a printer change: moves all models (and masks) together to the middle of the new plate.</summary>
        public void PutModelsAndMasksToTableCenter(double newPrinterX, double newPrinterY)
        {
            MoveToTableCenter(_partEntities, _maskEntities, newPrinterX, newPrinterY);
            CreatePlatformFrame();
            CheckIntersections();
        }

        /// <summary>Ends an import: the models read since the last import go onto the plate and/or to its middle, as the user chose.</summary>
        public void LoadAndRenderImportedModels(bool moveOntoPlatform, bool moveToPlatformCenter)
        {
            List<Entity> imported = _importedModels.Select(a => a.Entity).Where(a => _partEntities.Contains(a)).ToList();
            _importedModels.Clear();
            if (imported.Count == 0)
            {
                return;
            }

            if (moveOntoPlatform)
            {
                imported.ForEach(a => MoveEntityOnDeltaZ(a, -a.BoxMin.Z));
            }

            if (moveToPlatformCenter)
            {
                MoveToTableCenter(imported, new List<Entity>(), TableWidth, TableLength);
            }

            RerenderLayout(true);
        }

        private static void MoveToTableCenter(IList<Entity> entities, IList<Entity> followers, double tableX, double tableY)
        {
            if (entities.Count == 0)
            {
                return;
            }

            double minX = entities.Min(a => a.BoxMin.X), maxX = entities.Max(a => a.BoxMax.X);
            double minY = entities.Min(a => a.BoxMin.Y), maxY = entities.Max(a => a.BoxMax.Y);
            var delta = new Vector3D(tableX / 2 - (minX + maxX) / 2, tableY / 2 - (minY + maxY) / 2, 0);
            foreach (Entity entity in entities.Concat(followers))
            {
                entity.Translate(delta);
            }
        }

        #endregion

        #region Object manipulator

        public ObjectManipulator GetObjectManipulator() => _layout.ObjectManipulator;

        public Transformation GetObjectManipulatorTransformation() => _layout.ObjectManipulator.Transformation;

        public void SetObjectManipulatorTransformation(Transformation transformation)
        {
            _layout.ObjectManipulator.Transformation = transformation;
            RerenderLayout();
        }

        public Point3D GetObjectManipulatorPosition() => _layout.ObjectManipulator.Position;

        public void ConfigureObjectManipulatorForResize(Point3D origin, IList<Entity> entities) => Configure("Resize", origin, entities);

        public void ConfigureObjectManipulatorForRotate(Point3D origin, IList<Entity> entities) => Configure("Rotate", origin, entities);

        public void ConfigureObjectManipulatorForRotateEmpty(Point3D origin, IList<Entity> entities) => Configure("RotateEmpty", origin, entities);

        public void ConfigureObjectManipulatorForShift(Point3D origin, IList<Entity> entities) => Configure("Shift", origin, entities);

        private void Configure(string mode, Point3D origin, IList<Entity> entities)
        {
            ManipulatorMode = mode;
            _manipulatedEntities = entities;
            _layout.ObjectManipulator.Position = origin;
            _layout.ObjectManipulator.Transformation = Transformation.CreateIdentity();
        }

        /// <summary>Applies the manipulator's transformation to the entities it holds.</summary>
        public void ObjectManipulatorApply()
        {
            Transformation transformation = _layout.ObjectManipulator.Transformation;
            foreach (Entity entity in _manipulatedEntities)
            {
                entity.TransformBy(transformation);
                entity.Regen();
            }

            _layout.ObjectManipulator.Transformation = Transformation.CreateIdentity();
            RerenderLayout();
        }

        public void ObjectManipulatorCancel()
        {
            _layout.ObjectManipulator.Transformation = Transformation.CreateIdentity();
            ManipulatorMode = null;
            RerenderLayout();
        }

        #endregion

        #region Mouse

        public Entity GetUnderMouse(MouseButtonEventArgs e) => EntitiesUnderMouse(e).FirstOrDefault();

        /// <summary>The model or mask under the mouse.</summary>
        public Entity SelectUnderMouse(MouseButtonEventArgs e) =>
            EntitiesUnderMouse(e).FirstOrDefault(a => _partEntities.Contains(a) || _maskEntities.Contains(a));

        public Mesh GetUnderMouseModel(MouseEventArgs e) => EntitiesUnderMouse(e).OfType<Mesh>().FirstOrDefault(a => _partEntities.Contains(a));

        /// <summary>The plane of the model's face under the mouse; null when there is none.</summary>
        public Plane GetPlaneOnMouseClick(MouseButtonEventArgs e)
        {
            return GetUnderMouseModel(e) == null ? null : SelectedFace;
        }

        /// <summary>The face last found under the mouse (none: nothing is drawn to pick).</summary>
        public Plane SelectedFace { get; private set; }

        public Task SelectFaceOnMouseMoveAsync(MouseEventArgs e, CancellationToken token)
        {
            if (!token.IsCancellationRequested && GetUnderMouseModel(e) == null)
            {
                SelectedFace = null;
            }

            return Task.CompletedTask;
        }

        public void ResetSelectedFace() => SelectedFace = null;

        private IEnumerable<Entity> EntitiesUnderMouse(MouseEventArgs e) =>
            _layout.GetAllEntitiesUnderMouseCursor(RenderContextUtility.ConvertPoint(_layout.GetMousePosition(e)))
                .Select(index => _layout.Entities[index]);

        #endregion

        #region Work units

        public void AddWorkUnit(WorkUnit workUnit, WorkerType type)
        {
            _workTypes[workUnit] = type;
            _layout.StartWork(workUnit);
        }

        private void OnWorkEnded(object sender, WorkUnitEventArgs e)
        {
            if (!_workTypes.Remove(e.WorkUnit, out WorkerType type) || type != WorkerType.LOAD_MODEL)
            {
                return;
            }

            (Entity[] entities, string fileName, ModelType modelType) = e.WorkUnit switch
            {
                ReadSTL stl => (stl.Entities, stl.FileName, ModelType.STL),
                ReadOBJ obj => (obj.Entities, obj.FileName, ModelType.OBJ),
                ReadSTEP step => (step.Entities, step.FileName, ModelType.STEP),
                _ => (null, null, ModelType.USER_MODEL)
            };
            string name = Path.GetFileNameWithoutExtension(fileName ?? string.Empty);
            List<EntityModel> models = (entities ?? Array.Empty<Entity>())
                .Where(a => GetMesh(a) != null)
                .Select(a => new EntityModel(a, name, modelType, GetFirstLayer()))
                .ToList();
            _importedModels.AddRange(models);
            ModelsAdded?.Invoke(this, models);
        }

        #endregion
    }
}
