/*
 * Polygon helpers: ReorderList rotates a list so a chosen index comes first, placing items by the
 * position map that NewOrder builds. The two IsTheSamePoly overloads compare polygons as unordered
 * point collections. The segment overload turns both sides into points and passes them to the
 * point overload. BestSegment holds a segment, its index and a point together.
 */
using System.Collections.Generic; 
using System.Linq; 
using System; 
using Cyrinia.Aura.Engine.Util.GeometryBasics; 
using MSClipperLib; 
namespace 	Cyrinia.Aura.Engine.Util.PolygonOptimizer 
{ 
public 			static class PolygonOptimizerExtension 
{ 
/// <summary>
/// Maps each source index i to (i - newStartIndex + lstCount) % lstCount, so a count of 4 with
/// start 1 gives [3,0,1,2]. Adding lstCount keeps the value non-negative while newStartIndex stays
/// within 0..lstCount.
/// </summary>
public 		static List<int> NewOrder ( int lstCount, int newStartIndex ) 
{ 
if ( lstCount <= 0 ) return null;
List<int> order;
int index;
order = new List<int> ( lstCount );
for ( index = 0 ; index < lstCount ; index++ ) 
{ 
int pos;
pos = ( index - newStartIndex + lstCount ) % lstCount;
order . Add ( pos ) ;
}
return order;
}
public 		static List<T> ReorderList<T> ( this List<T> source, int newStartIndex ) 
{ 
T[] arr;
List<int> order;
int index;
int targetIndex;
// Returns null instead of throwing for a null or empty list or an out-of-range start index.
if ( source == null || source . Any ( ) == false || newStartIndex >= source . Count || newStartIndex < 0 ) return null;
order = NewOrder ( source . Count, newStartIndex ) ;
arr = new T[source . Count];
for ( index = 0 ; index < source . Count ; index++ ) 
{ 
targetIndex = order [ index ] ;
// Each element goes to its mapped slot, so with the map [3,0,1,2] the list [a,b,c,d] becomes
// [b,c,d,a].
arr [ targetIndex ] = source [ index ] ;
}
return arr . ToList ( ) ;
}
public 		static bool IsTheSamePoly ( this List<Segment> source, List<Segment> check ) 
{ 
int check_n;
int source_n;
List < IntPoint > check_points;
List < IntPoint > source_points;
if ( source == null || source . Any ( ) == false || check == null || check . Any ( ) == false ) return false;
source_n = source . Count;
check_n = check . Count;
// Pairs whose counts differ by more than one are rejected before any conversion to points.
if ( source_n != check_n && Math . Abs ( source_n - check_n ) != 1 ) return false;
check_points = check . SegmentsToPoints ( ) ;
source_points = source . SegmentsToPoints ( ) ;
return source_points . IsTheSamePoly ( check_points ) ;
}
public 		static bool IsTheSamePoly ( this List<IntPoint> source, List<IntPoint> check ) 
{ 
int check_n;
int source_n;
List < IntPoint > cloned_check;
bool same;
if ( source == null || source . Any ( ) == false || check == null || check . Any ( ) == false ) return false;
source_n = source . Count;
check_n = check . Count;
if ( source_n != check_n && Math . Abs ( source_n - check_n ) != 1 ) return false;
cloned_check = check . Clone ( ) ;
foreach ( var point in source ) 
{ 
// Each match is removed, so a check point pairs with only one source point. The result is true
// only if every source point finds a match and no check points remain.
int firstIndex = cloned_check . FindIndex ( n => n . IsTheSamePoints ( point ) ) ;
if ( firstIndex != -1 ) 
{ 
cloned_check . RemoveAt ( firstIndex ) ;
}
 else 
{ 
same = false;
return same;
}
}
return cloned_check . Count == 0;
}
}
public 	sealed class BestSegment 
{ 
public 		Segment Segment { get; set; } 
public 		int SegmentIndex { get; set; } 
public 		IntPoint BestPoint { get; set; } 
} 
} 
