global using System;
global using System.Collections.Generic;
global using System.IO;
global using System.Linq;
global using System.Text;
global using System.Threading.Tasks;
global using System.Threading;
global using System.Runtime.CompilerServices;
global using System.Runtime.InteropServices;
global using System.Runtime.Intrinsics;

global using Cyrinia.Aura.Engine.Util.GeometryBasics;
global using MSClipperLib;

global using Clipper = MSClipperLib.Clipper;
global using Point2D = Cyrinia.EntityFiller.SupportHelper.Point2D;
global using ClipType = MSClipperLib.ClipType;
global using PolyFillType = MSClipperLib.PolyFillType;
global using static Cyrinia.EntityFiller.EntityFillerHelper;
