using System.Collections.Generic;
using Cyrinia.Settings.LayupData;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace SettingsConverter
{
    /// <summary>
    /// A model of a legacy (Aura 1) project with its layup data, as ProjectSettingFactory.ConvertOldModels reads it:
    /// the mesh as points and smooth triangles, and the layup regions by layer.
    /// </summary>
    public class EntityWithLayupData
    {
        public string ModelName { get; set; }

        public List<Point3D> Points { get; set; } = new List<Point3D>();

        public List<SmoothTriangle> Triangles { get; set; } = new List<SmoothTriangle>();

        public List<LayupData> LayupDatas { get; set; }

        public bool TrueEnabled { get; set; } = true;

        public bool TrueEnableData { get; set; }
    }

    /// <summary>A layup region of a legacy project model.</summary>
    public class LayupData
    {
        public int LayerIndex { get; set; }

        public IRegionData RegionData { get; set; }
    }
}
