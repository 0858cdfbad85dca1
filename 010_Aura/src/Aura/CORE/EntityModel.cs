/*
 * Wraps an Eyeshot CAD entity with a name, colour, model type, target layer and accumulated
 * rotation, and raises PropertyChanged when Name or Color is set. A model is built either from a
 * live entity or from a string made by ConvertEntityToString. That string is an STL export of the
 * entity, GZip-compressed and Base64-encoded, and ConvertStringToEntity reverses those steps.
 * Clone builds an independent copy through the entity constructor and then restores colour and
 * rotation, which that constructor does not carry over.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using Aura.Managers;
using Cyrinia.Aura.Models.Entities;
using Cyrinia.Aura.Models.Enums;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using Entity = devDept.Eyeshot.Entities.Entity;
using Point3D = devDept.Geometry.Point3D;

namespace Aura.CORE
{
    public class EntityModel : INotifyPropertyChanged, ICloneable
    {
        private string _name;
        private Color _color;
        /// <summary>
        /// CAD entity of model
        /// </summary>
        public Entity Entity { get; private set; }
        /// <summary>
        /// Name of model
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// Color of model
        /// </summary>
        public Color Color
        {
            get { return _color; }
            set { _color = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// Start transformation of model
        /// </summary>
        public ModelTransformation StartTransformation { get; }
        /// <summary>
        /// Model type
        /// </summary>
        public ModelType ModelType { get; private set; }
        /// <summary>
        /// Layer, where model will placed
        /// </summary>
        readonly Layer _entityLayer;
        /// <summary>
        /// Basic constructor
        /// </summary>
        /// <param name="entity">CAD entity</param>
        /// <param name="name">Name of model</param>
        /// <param name="modelType">Type of model</param>
        /// <param name="entityLayer">Layer, where model will placed</param>
        /// <param name="startTransformation">Start transformation of model</param>
        public EntityModel(Entity entity, string name, ModelType modelType, Layer entityLayer, ModelTransformation startTransformation = null)
        {
            // The stored Entity is whatever AuraViewportManager.GetMesh returns for the argument,
            // so it need not be the same object the caller passed in.
            Entity = AuraViewportManager.GetMesh(entity);
            Name = name;
            ModelType = modelType;
            _entityLayer = entityLayer;
            // An origin of (0,0) with the three world axes is the identity frame, so the
            // accumulated rotation starts as no rotation.
            InitRotationData = new Transformation(new Point3D(0,0), Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ);

            // StartTransformation stays null when the argument is omitted, and the serialized-data
            // constructor never sets it.
            StartTransformation = startTransformation;
        }
        /// <summary>
        /// Constructor from serialized data
        /// </summary>
        /// <param name="model">model data</param>
        /// <param name="name">name of model</param>
        /// <param name="modelType">type of model</param>
        /// <param name="entityLayer">Layer, where model will placed</param>
        public EntityModel(string model, string name, string modelType, Layer entityLayer)
        {
            Entity = ConvertStringToEntity(model);
            ((Mesh)Entity).SmoothingAngle = 25 * Math.PI / 180;
            // Enum.Parse matches case-sensitively here, and a name that is not a ModelType member
            // throws ArgumentException, so the constructor fails.
            ModelType modelModelType = (ModelType)Enum.Parse(typeof(ModelType), modelType);
            ModelType = modelModelType;
            Name = name;
            _entityLayer = entityLayer;
            InitRotationData = new Transformation(new Point3D(0, 0), Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ);
        }
        /// <summary>
        /// Rotation data when model was loaded
        /// </summary>
        public Transformation InitRotationData { get; private set; }
        /// <summary>
        /// Update <see cref="InitRotationData"/>
        /// </summary>
        /// <param name="rotationData">Rotation data to apply</param>
        public void UpdateInitRotationData(Transformation rotationData)
        {
            // Each call composes the new transformation on the left of the stored one, so calls
            // accumulate rather than replace. For example, two calls with a 90° turn about Z leave
            // a 180° turn.
            InitRotationData = rotationData * InitRotationData;
        }
        /// <summary>
        /// Serializes entity
        /// </summary>
        /// <returns>Entity as Base64 string</returns>
        public string ConvertEntityToString()
        {
            // Serializing a clone means the visibility change below never alters the entity that
            // is in use.
            Entity clonedEntity = (Entity)Entity.Clone();

            using (MemoryStream backStream = new MemoryStream())
            {
                using (var compressStream = new MemoryStream())
                {

                    // A hidden clone is made visible and its bounding box recomputed before it is
                    // handed to the writer.
                    if (!clonedEntity.Visible)
                    {
                        clonedEntity.Visible = true;
                        clonedEntity.UpdateBoundingBox(new TraversalParams());
                    }

                    var writeParams = new WriteParams(new System.Collections.Generic.List<Entity> { clonedEntity },
                        new LayerKeyedCollection(_entityLayer), null, false);
                    var writer = new WriteSTL(writeParams, compressStream, false);
                    writer.DoWork();

                    // leaveOpen is true so backStream is still readable after the GZip stream is
                    // closed.
                    using (var zipStream = new GZipStream(backStream, CompressionMode.Compress, true))
                    {

                        compressStream.Seek(0, SeekOrigin.Begin);
                        compressStream.WriteTo(zipStream);
                        zipStream.Flush();
                        // Closing the GZip stream writes its final block; calling ToArray before
                        // this could return incomplete compressed data.
                        zipStream.Close();

                        // The result is Base64(GZip(STL)), the exact format ConvertStringToEntity
                        // and the second constructor expect.
                        return Convert.ToBase64String(backStream.ToArray());
                    }
                }
            }
        }
        /// <summary>
        /// Deserialize to entity
        /// </summary>
        /// <param name="model">model data as string</param>
        /// <returns>Deserialized entity data</returns>
        private Entity ConvertStringToEntity(string model)
        {
            // Reverses ConvertEntityToString: Base64 is decoded to bytes, GZip is decompressed
            // into backStream, and the STL is read from there. Bad Base64 or a non-GZip payload
            // throws.
            using (var backStream = new MemoryStream())
            {
                using (var forwStream = new MemoryStream(Convert.FromBase64String(model)))
                {
                    using (var zipStream = new GZipStream(forwStream, CompressionMode.Decompress, true))
                    {
                        zipStream.CopyTo(backStream);
                        zipStream.Flush();
                        zipStream.Close();

                        // CopyTo leaves the position at the end, so the stream must be rewound or
                        // the STL reader would see no data.
                        backStream.Seek(0, SeekOrigin.Begin);

                        ReadSTL reader = new ReadSTL(backStream);
                        reader.DoWork();
                        // Only the first entity read is returned; if the reader produced none, the
                        // index throws.
                        return reader.Entities[0];
                    }
                }
            }
        }
        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string caller = null)
        {
            // CallerMemberName fills in the calling property's name, so the Name and Color setters
            // report "Name" and "Color".
            PropertyChanged?.Invoke(this, new(caller));
        }
        /// <inheritdoc />
        public object Clone()
        {
            Entity entity = Entity.Clone() as Entity;
            // The cloned entity is regenerated with tolerance 0.1 and gets a fresh bounding box.
            // It then goes through the first constructor, and so through GetMesh again.
            entity.Regen(0.1);
            entity?.UpdateBoundingBox(new TraversalParams());
            var clone = new EntityModel(entity, (string)Name.Clone(), ModelType, _entityLayer, StartTransformation);
            // Color and InitRotationData are set after construction because the constructor leaves
            // Color at its default and resets the rotation to identity.
            clone.Color = Color;
            clone.InitRotationData = InitRotationData;
            return clone;
        }

        public override bool Equals(object obj)
        {
            var entityModel = obj as EntityModel;
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            // Equality compares Entity, Name, Color and ModelType only, so two models that differ
            // only in InitRotationData or StartTransformation count as equal.
            return Entity.Equals(entityModel.Entity) && Name.Equals(entityModel.Name) &&
                   Color.Equals(entityModel.Color) && ModelType == entityModel.ModelType;
        }
    }
}
