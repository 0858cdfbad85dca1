using System.Diagnostics.CodeAnalysis;

using MSClipperLib;
using static Cyrinia.Aura.Engine.Util.ClipperHelperInt;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using static Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;
using Cyrinia.Aura.Engine.Util.GeometryBasics.InfillProducers;
using Cyrinia.Aura.Engine.Util.GeometryBasics.InfillProducers.HilbertInfill;
using Cyrinia.Aura.Engine.Util.GeometryBasics.InfillProducers.OctagramSpiralInfill;
using Cyrinia.Aura.Engine.Util.GeometryBasics.InfillProducers.StandardInfill;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.SupportIsland;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.SupportIsland.LossAndMask;
using Cyrinia.Profiles.UserProfile;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Models.SettingsUtils;
using Cyrinia.Slicer;
using Cyrinia.Stl.Manifold2DTriangulation;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportDiagnostics
    {
    }
}
