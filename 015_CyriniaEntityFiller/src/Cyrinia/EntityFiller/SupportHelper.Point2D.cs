/*
 * Summarizes layered support regions into area statistics and supplies the `Point2D` integer
 * geometry type these helpers use. Each statistics method returns an empty `SupportAreaStatistics`
 * for null or empty input. Otherwise it fills one `LayerSupportStatistics` per dictionary entry
 * and sets whole-model totals from the `CalculateTotalArea2` or `CalculateTotalArea3` helpers. The
 * static constructor creates the shared caches and lazy reflection lookups before any member of
 * the class runs. `Point2D` stores coordinates as whole microns, with 1000 units per millimetre,
 * so it maps one-to-one onto Clipper `IntPoint` values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using static Cyrinia.EntityFiller.SupportHelper;

namespace Cyrinia.EntityFiller {
 public static partial class SupportHelper {
  public static SupportAreaStatistics CalculateSupportStatistics(Dictionary<SupportLayerData,(List<List<List<MSClipperLib.IntPoint>>>,List<List<List<MSClipperLib.IntPoint>>>)> supportAreas){
    SupportAreaStatistics stats = new SupportAreaStatistics();
    // A null or empty dictionary returns the statistics object unchanged, with every total, count
    // and average left at its default.
    if((supportAreas==null)||(!supportAreas.Any()))return stats;
    stats.TotalLayers=supportAreas.Count;
    // Totals come from `CalculateTotalArea2`, where the flag chooses the regular list (false) or
    // the interface list (true).
    stats.RegularSupportAreaMM2=CalculateTotalArea2(supportAreas,false);
    stats.InterfaceSupportAreaMM2=CalculateTotalArea2(supportAreas,true);
    stats.TotalSupportAreaMM2=stats.RegularSupportAreaMM2+stats.InterfaceSupportAreaMM2;
    foreach(var entry in supportAreas){
     var layer=entry.Key;
     var areas=entry.Value;
     // A null island list counts as zero islands here, and its area stays at the default in the
     // two guarded sums below.
     LayerSupportStatistics layerStats=new LayerSupportStatistics{LayerIndex=layer.LayerIndex,PrintZ=layer.PrintZ,RegularIslandCount=areas.Item1?.Count??0,InterfaceIslandCount=areas.Item2?.Count??0};
     if(areas.Item1!=null){
      // Squared micron units are divided by 1,000,000 to give square millimetres, so 2,500,000
      // becomes 2.5.
      layerStats.RegularAreaMM2=areas.Item1.Sum(DelegateCache.Instance.ComputeIslandArea)/1_000_000.0;
     }
     if(areas.Item2!=null){
      layerStats.InterfaceAreaMM2=areas.Item2.Sum(DelegateCache.Instance.ComputeInterfaceIslandArea)/1_000_000.0;
     }
     layerStats.TotalAreaMM2=layerStats.RegularAreaMM2+layerStats.InterfaceAreaMM2;
     stats.LayerStatistics.Add(layerStats);
    }
    // Averages divide the model totals by the number of dictionary entries, so three layers with
    // 9.0 mm² of regular area give 3.0.
    if(stats.TotalLayers>0){
     stats.AverageRegularAreaPerLayerMM2=stats.RegularSupportAreaMM2/stats.TotalLayers;
     stats.AverageInterfaceAreaPerLayerMM2=stats.InterfaceSupportAreaMM2/stats.TotalLayers;
     stats.AverageTotalAreaPerLayerMM2=stats.TotalSupportAreaMM2/stats.TotalLayers;
    }
    return stats;
   }
  /// <summary>
  /// Handles the three-part split of normal, sharp-tail and cantilever islands, with one tuple item
  /// per category.
  /// </summary>
  public static SupportAreaStatistics CalculateSupportStatistics2(Dictionary<SupportLayerData,(List<List<List<MSClipperLib.IntPoint>>>,List<List<List<MSClipperLib.IntPoint>>>,List<List<List<MSClipperLib.IntPoint>>>)> supportAreas){
    SupportLayerData layer;
    (List<List<List<MSClipperLib.IntPoint>>>,List<List<List<MSClipperLib.IntPoint>>>,List<List<List<MSClipperLib.IntPoint>>>)areas;
    LayerSupportStatistics layerStats;
    SupportAreaStatistics stats=new SupportAreaStatistics();
    if((supportAreas==null)||(!supportAreas.Any()))return stats;
    stats.TotalLayers=supportAreas.Count;
    foreach(var entry in supportAreas){
     layer=entry.Key;
     areas=entry.Value;
     layerStats=new LayerSupportStatistics{LayerIndex=layer.LayerIndex,PrintZ=layer.PrintZ};
     // A null category list gives 0.0 rather than throwing, so layers that lack a category still
     // produce a row.
     layerStats.NormalAreaMM2=(areas.Item1!=null)?areas.Item1.Sum(DelegateCache.Instance.ComputeNormalIslandArea):0.0;
     layerStats.SharpTailsAreaMM2=(areas.Item2!=null)?areas.Item2.Sum(DelegateCache.Instance.ComputeSharpTailIslandArea):0.0;
     layerStats.CantileverAreaMM2=(areas.Item3!=null)?areas.Item3.Sum(DelegateCache.Instance.ComputeCantileverIslandArea):0.0;
     stats.LayerStatistics.Add(layerStats);
    }
    // Model totals are filled after the per-layer loop, and the index argument picks tuple item 1,
    // 2 or 3.
    stats.NormalAreaMM2=CalculateTotalArea3(supportAreas,1);
    stats.SharpTailsAreaMM2=CalculateTotalArea3(supportAreas,2);
    stats.CantileverAreaMM2=CalculateTotalArea3(supportAreas,3);
    return stats;
   }
  private static void AppendBounds(StringBuilder builder,double x,double y,double z,double feed){
   // `FormattableString.Invariant` keeps a '.' decimal separator whatever the current culture, so
   // 1.5 prints as "X1.5" on every system.
   builder.AppendLine(FormattableString.Invariant($"G0 X{x} Y{y} Z{z} F{feed}"));
  }
  private static void WriteFileSafely(string path,string content){
   try{
    // Writes UTF-8 text and replaces any existing file, and exceptions reach the caller unchanged.
    File.WriteAllText(path,content,Encoding.UTF8);
    new FileInfo(path);
   } catch(Exception){
    throw;
   }
  }
  /// <summary>
  /// The `Lazy` wrappers delay each reflection lookup until its `Value` is first read, and then
  /// reuse the result.
  /// </summary>
  static SupportHelper(){LayerAreaSelector=DelegateCache.Instance.SelectLayerAreas;CollisionCache=new System.Collections.Concurrent.ConcurrentDictionary<CollisionCacheKey,List<List<List<MSClipperLib.IntPoint>>>>();CallCounter=0L;CacheLock=new object();ContourCacheByIndex=new System.Collections.Concurrent.ConcurrentDictionary<int,List<List<List<MSClipperLib.IntPoint>>>>();AbsoluteZProperty=new Lazy<System.Reflection.PropertyInfo>(DelegateCache.Instance.ResolveAbsoluteZProperty);LayerHeightProperty=new Lazy<System.Reflection.PropertyInfo>(DelegateCache.Instance.ResolveLayerHeightProperty);FallbackHeightProperty=new Lazy<System.Reflection.PropertyInfo>(DelegateCache.Instance.ResolveFallbackHeightProperty);PrintZProperty=new Lazy<System.Reflection.PropertyInfo>(DelegateCache.Instance.ResolvePrintZProperty);}
  /// <summary>
  /// Keeps the input order and applies both delegate filters in turn, and a null list throws from
  /// LINQ's `Where`.
  /// </summary>
  internal static List<List<MSClipperLib.IntPoint>>FilterValidPolygons2(List<List<MSClipperLib.IntPoint>>polygons){var source=polygons;return source.Where(DelegateCache.Instance.HasAtLeastThreePoints).Where(DelegateCache.Instance.HasNonZeroArea).ToList();}
  public readonly partial struct Point2D:IEquatable<Point2D> {
   public readonly long X;
   public readonly long Y;
   /// <summary>
   /// Scale factor between millimetres and the stored integer micron units.
   /// </summary>
   private const double MicronsPerMM=1000.0;
   public static Point2D Zero=>new Point2D(0L,0L);
   /// <summary>
   /// One millimetre along X, stored as 1000 microns.
   /// </summary>
   public static Point2D UnitX=>new Point2D(1000L,0L);
   public static Point2D UnitY=>new Point2D(0L,1000L);
   public static Point2D Invalid=>new Point2D(long.MaxValue,long.MaxValue);
   public Point2D(double x,double y) {
    // Rounds to the nearest micron, so 2.5 mm is stored as 2500.
    X=(long)Math.Round(x*MicronsPerMM);
    Y=(long)Math.Round(y*MicronsPerMM);
   }
   public Point2D(long xMicrons,long yMicrons) {
    X=xMicrons;
    Y=yMicrons;
   }
   public Point2D(MSClipperLib.IntPoint point) {
    X=point.X;
    Y=point.Y;
   }
   public double XMM=>X/MicronsPerMM;
   public double YMM=>Y/MicronsPerMM;
   public static long MMToMicrons(double mm)=>(long)Math.Round(mm*MicronsPerMM);
   public static double MicronsToMM(long microns)=>microns/MicronsPerMM;
   public Point2D Add(Point2D other) {
    return new Point2D(X+other.X,Y+other.Y);
   }
   public Point2D Subtract(Point2D other) {
    return new Point2D(X-other.X,Y-other.Y);
   }
   public Point2D Scale(double factor) {
    // Each scaled coordinate is rounded independently, so (3, 5) scaled by 0.5 gives (2, 2) under
    // .NET's default round-half-to-even.
    return new Point2D((long)Math.Round(X*factor),(long)Math.Round(Y*factor));
   }
   public double DistanceToMM(Point2D other) {
    var dx=MicronsToMM(X-other.X);
    var dy=MicronsToMM(Y-other.Y);
    return Math.Sqrt(dx*dx+dy*dy);
   }
   public long DistanceToMicrons(Point2D other) {
    var dx=X-other.X;
    var dy=Y-other.Y;
    // Rounds the Euclidean distance to whole microns: (0, 0) to (3000, 4000) gives 5000.
    return (long)Math.Round(Math.Sqrt(dx*dx+dy*dy));
   }
   public long DistanceSquaredMicrons(Point2D other) {
    var dx=X-other.X;
    var dy=Y-other.Y;
    return dx*dx+dy*dy;
   }
   public double LengthMM=>Math.Sqrt(XMM*XMM+YMM*YMM);
   public long LengthMicrons=>(long)Math.Round(Math.Sqrt(X*X+Y*Y));
   public long LengthSquaredMicrons=>X*X+Y*Y;
   public Point2D Normalized() {
    var length=this.LengthMicrons;
    // The result has length 1000 microns, which is 1 mm, and integer division truncates: (3000,
    // 4000) gives (600, 800).
    if(length!=0L)return new Point2D(X*1000L/length,Y*1000L/length);
    return Zero;
   }
   public Point2D Normalized(double lengthMM) {
    var length=this.LengthMicrons;
    if(length==0L)return Zero;
    var target=MMToMicrons(lengthMM);
    // Scales to the requested millimetre length: (3000, 4000) with 2.0 mm gives a target of 2000
    // and returns (1200, 1600).
    return new Point2D(X*target/length,Y*target/length);
   }
   public long Dot(Point2D other) {
    return X*other.X+Y*other.Y;
   }
   public double DotMM(Point2D other) {
    return(X*other.X+Y*other.Y)/1_000_000.0;
   }
   public long Cross(Point2D other) {
    // Positive when `other` lies counterclockwise from this vector, negative when clockwise, and
    // zero when the two are parallel.
    return X*other.Y-Y*other.X;
   }
   public double CrossMM(Point2D other) {
    return(X*other.Y-Y*other.X)/1_000_000.0;
   }
   public Point2D Perpendicular() {
    // Rotates 90° counterclockwise in a y-up frame: (1000, 0) becomes (0, 1000).
    return new Point2D(-Y,X);
   }
   public Point2D PerpendicularCW() {
    return new Point2D(Y,-X);
   }
   public Point2D Rotate(double angleRadians) {
    var cos=Math.Cos(angleRadians);
    var sin=Math.Sin(angleRadians);
    // Rounds after every call, so repeated small rotations can drift by a micron each time.
    var rotatedX=(long)Math.Round(X*cos-Y*sin);
    var rotatedY=(long)Math.Round(X*sin+Y*cos);
    return new Point2D(rotatedX,rotatedY);
   }
   public Point2D Lerp(Point2D target,double t) {
    // Values of t outside [0, 1] are clamped, so the result never leaves the segment between the
    // two points.
    if(t<=0)return this;
    if(t>=1)return target;
    var newX=(long)Math.Round(X+(target.X-X)*t);
    var newY=(long)Math.Round(Y+(target.Y-Y)*t);
    return new Point2D(newX,newY);
   }
   public Point2D ClampLength(double maxLengthMM) {
    if(LengthMM<=maxLengthMM)return this;
    return Normalized(maxLengthMM);
   }
   public Point2D Midpoint(Point2D other) {
    // Integer division truncates toward zero, so (1, 0) and (2, 0) give (1, 0).
    return new Point2D((X+other.X)/2L,(Y+other.Y)/2L);
   }
   public Point2D ClosestPointOnSegment(Point2D lineStart,Point2D lineEnd) {
    var segment=lineEnd-lineStart;
    var lengthSquared=segment.LengthSquaredMicrons;
    if(lengthSquared==0L)return lineStart;
    var offset=this-lineStart;
    // This ratio is the projection parameter, clamped to [0, 1] on the next line: for (5000, 5000)
    // against (0, 0)–(10000, 0) it is 0.5, which returns (5000, 0).
    var ratio=(double)offset.Dot(segment)/lengthSquared;
    ratio=Math.Max(0,Math.Min(1,ratio));
    return lineStart+segment.Scale(ratio);
   }
   public Point2D ClosestPointOnLine(Point2D lineStart,Point2D lineEnd) {
    // Delegates to the segment version, so results are clamped to the endpoints rather than
    // extended along an infinite line.
    return ClosestPointOnSegment(lineStart,lineEnd);
   }
   public double DistanceToSegmentMM(Point2D lineStart,Point2D lineEnd) {
    var closest=ClosestPointOnSegment(lineStart,lineEnd);
    return DistanceToMM(closest);
   }
   public static bool AreCollinear(Point2D p1,Point2D p2,Point2D p3,long toleranceMicrons=10L) {
    var first=p2-p1;
    var second=p3-p1;
    // The tolerance grows with the longer edge: with p1 (0, 0), p2 (10000, 0) and p3 (5000, 8),
    // the cross product is 80000, which is within 10 × 10000, so the points count as collinear.
    return Math.Abs(first.Cross(second))<=toleranceMicrons*Math.Max(first.LengthMicrons,second.LengthMicrons);
   }
   public static Point2D operator +(Point2D a,Point2D b)=>a.Add(b);
   public static Point2D operator -(Point2D a,Point2D b)=>a.Subtract(b);
   public static Point2D operator -(Point2D a)=>new Point2D(-a.X,-a.Y);
   public static Point2D operator *(Point2D a,double factor)=>a.Scale(factor);
   public static Point2D operator *(double factor,Point2D a)=>a.Scale(factor);
   public static Point2D operator /(Point2D a,double divisor) {
    // A divisor within 1e-10 of zero, or NaN, yields `Zero` instead of scaling by a huge factor.
    if(!(Math.Abs(divisor)>1e-10))return Zero;
    return a.Scale(1/divisor);
   }
   public static bool operator ==(Point2D a,Point2D b)=>a.X==b.X&&a.Y==b.Y;
   public static bool operator !=(Point2D a,Point2D b)=>!(a.X==b.X&&a.Y==b.Y);
   public MSClipperLib.IntPoint ToIntPoint() {
    // The third `IntPoint` argument is always 0.
    return new MSClipperLib.IntPoint(X,Y,0L);
   }
   public MSClipperLib.IntPoint ToClipperPoint()=>this.ToIntPoint();
  }
 }
}
