/*
 * Turns a triangle mesh into per-layer outline polygons, and plans the list of slice heights with
 * the entity flags each slice should carry. SliceModel builds one layer per requested Z,
 * intersects every triangle with every layer plane its Z range covers, and lets each layer join
 * its segments into polygons. The profile part reads layer thicknesses and per-entity subdivision
 * ratios from a session set and emits LayerData entries in millimetres, asking a callback for the
 * session set at each height in micrometres. After sorting, it numbers each entry by macro layer
 * and by its place inside that macro layer. ProcessIslandExpansion offsets the outline and the
 * holes of each island separately and regroups the result into islands.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings;
using MSClipperLib;

namespace Cyrinia.Slicer;

public static class SlicerHelper
{
    #region Slicing
    /// <summary>
    /// Layers keep the order of zUMs, and Index is the position in that list. Segments are cut in
    /// parallel, joined into polygons in parallel, then flattened to Z = 0 and stripped of empty
    /// polygons before the tick is counted.
    /// </summary>
    public static List<MeshProcessingLayer> SliceModel(ITriangleEntity trianglesModel, List<int> zUMs,
        GenerationService generationData)
    {
        // Initialize layers using the provided Z heights
        var layers = new List<MeshProcessingLayer>();
        // Each Z must appear only once: ProcessTriangles keys a dictionary by layer Z, and
        // ToDictionary throws ArgumentException on a duplicate key.
        foreach (var z in zUMs) 
            layers.Add(new MeshProcessingLayer(z) { Index = layers.Count });

        // Process triangles in parallel for better performance
        ProcessTriangles(layers, trianglesModel);
        
        // Create polygons from segments
        PolygonConstruct(layers);
        
        // Process each layer's polygons
        foreach (var layer in layers)
        {
            // This runs after PolygonConstruct, so joining segments still sees full 3D points.
            // Only the finished polygons lose their height.
            foreach (var polygon in layer.PolygonList)
            {
                for (var i = 0; i < polygon.Count; i++)
                {
                    // Each point keeps only X and Y. The layer still holds its own Z.
                    polygon[i] = new IntPoint(polygon[i].X, polygon[i].Y, 0);
                }
            }
        }

        foreach (var layer in layers)
        {
            // Clean up polygon list by removing null or empty polygons
            var cleanedPolygons = new List<List<IntPoint>>();
            foreach (var polygon in layer.PolygonList)
            {
                // The property pattern also rejects null, so null and zero-length polygons are
                // both dropped.
                if (polygon is { Count: > 0 })
                {
                    cleanedPolygons.Add(polygon);
                }
            }
            layer.PolygonList = cleanedPolygons;
        }

        // Update tick counter
        generationData.IncrementTick();
        
        return layers;
    } 
    
    #region Slice Parallel
    // Process triangles and assign to layers
    private static void ProcessTrianglesPerLayer(List<MeshProcessingLayer> layers, ITriangleEntity trianglesModel)
    {
        // Alternative triangle pass that works layer by layer, using one task per layer, up to one
        // per processor.
        var parallelOptions = new ParallelOptions
        {
            MaxDegreeOfParallelism = Environment.ProcessorCount
        };
        
        Parallel.ForEach(layers, parallelOptions, layer =>
        {
            ProcessLayerTriangles(layer, trianglesModel);
        });
    }

    /// <summary>
    /// Tests every face against this one layer's plane, so the total cost is layers × faces.
    /// Segments are collected in a local list and appended in one step.
    /// </summary>
    private static void ProcessLayerTriangles(MeshProcessingLayer layer, ITriangleEntity trianglesModel)
    {
        var segments = new List<SlicePerimeterSegment>();
        
        foreach (var optimizedFace in trianglesModel.Faces)
        {
            IntPoint vertex0 = trianglesModel.Vertices[optimizedFace.vertexIndex[0]].position;
            IntPoint vertex1 = trianglesModel.Vertices[optimizedFace.vertexIndex[1]].position;
            IntPoint vertex2 = trianglesModel.Vertices[optimizedFace.vertexIndex[2]].position;

            // A triangle's Z range is passed to SliceTriangle, which rejects planes outside it
            // before doing any interpolation.
            var minZ = vertex0.Z;
            if (vertex1.Z < minZ) minZ = vertex1.Z;
            if (vertex2.Z < minZ) minZ = vertex2.Z;

            var maxZ = vertex0.Z;
            if (vertex1.Z > maxZ) maxZ = vertex1.Z;
            if (vertex2.Z > maxZ) maxZ = vertex2.Z;

            var segment = SliceTriangle(layer.Z, vertex0, vertex1, vertex2, minZ, maxZ);
            if (segment != null)
            {
                segment.HasBeenAddedToPolygon = false;
                segments.Add(segment);
            }
        }
        
        // Add all segments at once for better concurrency
        lock (layer.Segments)
        {
            // The whole batch is appended under a lock on the target list, so a concurrent writer
            // to the same list cannot interleave with it.
            layer.Segments.AddRange(segments);
        }
    }
    #endregion

    // Process triangles and assign to layers
    private static void ProcessTriangles(List<MeshProcessingLayer> layers, ITriangleEntity trianglesModel)
    {
        // Builds a map from layer Z to layer index. The returned map is not kept here.
        FindZIndexMap(layers);
        // Sorted copy of the layer heights for binary search. zUMs need not be sorted, because
        // segments are looked up by Z value and not by position.
        var orderedZ = layers.Select(layer => layer.Z).OrderBy(z => z).ToArray();
        // One thread-safe bag per height lets the face tasks add segments without locks. A bag
        // does not keep insertion order, so segment order inside a layer can differ between runs.
        var segmentsByZ = layers.ToDictionary(layer => layer.Z, _ => new ConcurrentBag<SlicePerimeterSegment>());

        var parallelOptions = new ParallelOptions
        {
            MaxDegreeOfParallelism = Environment.ProcessorCount
        };
        
        // Each face is handled once, and only the layers whose Z falls inside its vertical range
        // are visited. With load balancing on, faces are handed out in chunks.
        Parallel.ForEach(Partitioner.Create(trianglesModel.Faces, true), parallelOptions, face =>
        {
            var v0 = trianglesModel.Vertices[face.vertexIndex[0]].position;
            var v1 = trianglesModel.Vertices[face.vertexIndex[1]].position;
            var v2 = trianglesModel.Vertices[face.vertexIndex[2]].position;

            var minTriZ = v0.Z;
            if (v1.Z < minTriZ) minTriZ = v1.Z;
            if (v2.Z < minTriZ) minTriZ = v2.Z;

            var maxTriZ = v0.Z;
            if (v1.Z > maxTriZ) maxTriZ = v1.Z;
            if (v2.Z > maxTriZ) maxTriZ = v2.Z;

            // The enumerator yields layer Z values, not positions. They are used directly as keys
            // into segmentsByZ.
            foreach (var z in EnumerateLayerIndices(orderedZ, minTriZ, maxTriZ))
            {
                // A plane at the triangle's top that touches a single vertex gives a zero-length
                // segment at that vertex. A plane at the bottom where every vertex is at or above
                // it gives null.
                SlicePerimeterSegment segment = SliceTriangle(z, v0, v1, v2, minTriZ, maxTriZ);
                if (segment != null)
                {
                    segmentsByZ[z].Add(segment);
                }
            }
        });

        Parallel.ForEach(layers, parallelOptions, layer =>
        {
            // Each layer is filled by exactly one task, so no two tasks write to the same Segments
            // list.
            layer.Segments.AddRange(segmentsByZ[layer.Z]);
        });
    }

    /// <summary>
    /// If two layers share a Z, the later index overwrites the earlier one. For example, Z values
    /// [200, 400, 200] give {200→2, 400→1}.
    /// </summary>
    private static Dictionary<int, int> FindZIndexMap(List<MeshProcessingLayer> layers)
    {
        var layerZToIndexMap = new Dictionary<int, int>(layers.Count);
        for (int i = 0; i < layers.Count; i++)
        {
            layerZToIndexMap[layers[i].Z] = i;
        }

        return layerZToIndexMap;
    }

    /// <summary>
    /// Returns the sorted Z values that lie in [ceil(startZ), floor(endZ)]. Example: orderedZ =
    /// [200, 400, 600], startZ = 250, endZ = 600. 250 is not found, so the insertion point 1 is
    /// used; 600 is found at index 2. The method yields 400 and 600.
    /// </summary>
    private static IEnumerable<int> EnumerateLayerIndices(int[] orderedZ, float startZ, float endZ)
    {
        // Convert Z values to integer keys for binary search
        var minKey = (int)Math.Ceiling(startZ);
        var maxKey = (int)Math.Floor(endZ);
        
        // Find the starting index
        var startIndex = Array.BinarySearch(orderedZ, minKey);
        if (startIndex < 0)
        {
            // The insertion point is the first value greater than minKey, which is the lowest
            // layer inside the range.
            startIndex = ~startIndex; // If not found, bitwise complement gives us insertion point
        }
        
        // Find the ending index
        var endIndex = Array.BinarySearch(orderedZ, maxKey);
        if (endIndex < 0)
        {
            // The last value smaller than maxKey. If maxKey is below every layer, this gives −1
            // and the loop yields nothing.
            endIndex = ~endIndex - 1; // If not found, get the point just before insertion
        }
        
        // Enumerate all intervals between these two indices
        for (var i = startIndex; i <= endIndex && i < orderedZ.Length; i++)
        {
            yield return orderedZ[i];
        }
    }

    /// <summary>
    /// Same plane test as SliceTriangle, written as an if chain. For each lone vertex it passes the
    /// other two in the opposite order, so every segment comes out with start and end swapped
    /// compared with SliceTriangle.
    /// </summary>
    private static SlicePerimeterSegment SliceTriangleBranching(int constZ, IntPoint vertex0, IntPoint vertex1,
        IntPoint vertex2, long minZ, long maxZ)
    {
        SlicePerimeterSegment result;

        if (constZ < minZ || constZ > maxZ)
            return null;

        // Each branch picks the vertex that lies alone on its side of the plane. Below means <
        // constZ, and at-or-above means >= constZ.
        if (vertex0.Z < constZ && vertex1.Z >= constZ && vertex2.Z >= constZ)
        {
            result = SliceIntersectingTriangle(vertex0, vertex2, vertex1, constZ);
        }
        else if (vertex0.Z >= constZ && vertex1.Z < constZ && vertex2.Z < constZ)
        {
            result = SliceIntersectingTriangle(vertex0, vertex1, vertex2, constZ);
        }
        else if (vertex1.Z < constZ && vertex0.Z >= constZ && vertex2.Z >= constZ)
        {
            result = SliceIntersectingTriangle(vertex1, vertex0, vertex2, constZ);
        }
        else if (vertex1.Z >= constZ && vertex0.Z < constZ && vertex2.Z < constZ)
        {
            result = SliceIntersectingTriangle(vertex1, vertex2, vertex0, constZ);
        }
        else if (vertex2.Z < constZ && vertex1.Z >= constZ && vertex0.Z >= constZ)
        {
            result = SliceIntersectingTriangle(vertex2, vertex1, vertex0, constZ);
        }
        else if (vertex2.Z >= constZ && vertex1.Z < constZ && vertex0.Z < constZ)
        {
            result = SliceIntersectingTriangle(vertex2, vertex0, vertex1, constZ);
        }
        else
        {
            return null;
        }

        return result;
    }

    /// <summary>
    /// Cross check only if 1 intersection between the triangle and a plane
    /// </summary>
    private static SlicePerimeterSegment SliceTriangle(int constZ, IntPoint v0, IntPoint v1, IntPoint v2, long minZ,
        long maxZ)
    {
        // The range check cheaply rejects planes that miss the triangle before any flags are
        // computed.
        if (constZ < minZ || constZ > maxZ)
            return null;
        
        // Bit 0, 1 or 2 is set when v0, v1 or v2 is at or above the plane. For example, v0.Z =
        // 100, v1.Z = 300, v2.Z = 500 and constZ = 300 give 0|2|4 = 6, so v0 is the lone vertex
        // below.
        var combination = (v0.Z >= constZ ? 1 : 0) | ((v1.Z >= constZ ? 2 : 0) | (v2.Z >= constZ ? 4 : 0));

        // Values 1, 2 and 4 mean one vertex is above; 6, 5 and 3 mean one vertex is below. In each
        // pair the other two vertices are passed in swapped order, which reverses start and end.
        // Values 0 and 7 mean all vertices are on one side, so there is no crossing.
        SlicePerimeterSegment result = combination switch
        {
            1 => SliceIntersectingTriangle(v0, v2, v1, constZ),
            6 => SliceIntersectingTriangle(v0, v1, v2, constZ),
            2 => SliceIntersectingTriangle(v1, v0, v2, constZ),
            5 => SliceIntersectingTriangle(v1, v2, v0, constZ),
            4 => SliceIntersectingTriangle(v2, v1, v0, constZ),
            3 => SliceIntersectingTriangle(v2, v0, v1, constZ),
            _ => null
        };

        return result;
    }

    /// <summary>
    /// v0 must be the lone vertex on its side of the plane. Then v1.Z and v2.Z both differ from
    /// v0.Z, so neither divisor can be zero. Start lies on edge v0–v1 and End lies on edge v0–v2.
    /// </summary>
    private static SlicePerimeterSegment SliceIntersectingTriangle(IntPoint v0, IntPoint v1, IntPoint v2, long constZ)
    {
        var segmentResult = new SlicePerimeterSegment();
        // Linear interpolation along the edge, plus 0.5 before the truncating cast. Example: v0 =
        // (0, 0, 0), v1 = (100, 0, 200), constZ = 50 gives 100 × 50 / 200 + 0.5 = 25.5, which
        // becomes 25.
        segmentResult.Start.X = (long)(v0.X + (double)(v1.X - v0.X) * (constZ - v0.Z) / (v1.Z - v0.Z) + 0.5d);
        segmentResult.Start.Y = (long)(v0.Y + (double)(v1.Y - v0.Y) * (constZ - v0.Z) / (v1.Z - v0.Z) + 0.5d);
        segmentResult.Start.Z = constZ;

        segmentResult.End.X = (long)(v0.X + (double)(v2.X - v0.X) * (constZ - v0.Z) / (v2.Z - v0.Z) + 0.5d);
        segmentResult.End.Y = (long)(v0.Y + (double)(v2.Y - v0.Y) * (constZ - v0.Z) / (v2.Z - v0.Z) + 0.5d);
        segmentResult.End.Z = constZ;
        return segmentResult;
    }

    /// <summary>
    /// Sequential variant that calls MakePolygons, not the grid-based join, on every layer.
    /// </summary>
    private static void MakePolygonsForLayers(List<MeshProcessingLayer> layers)
    {
        foreach (var layer in layers)
        {
            layer.MakePolygons();
        }
    }

    /// <summary>
    /// One task per layer, up to the processor count, each running the grid-based join.
    /// </summary>
    private static void MakePolygonsForLayersParallel(List<MeshProcessingLayer> layers)
    {
        var maxParallelism = Environment.ProcessorCount;
        var parallelOptions = new ParallelOptions
        {
            MaxDegreeOfParallelism = maxParallelism
        };

        Parallel.ForEach(layers, parallelOptions, layer =>
        {
            layer.MakePolygonsWithGrid();
        });
    }
    
    /// <summary>
    /// Parallelism is one task per ten layers, at least 1 and at most the processor count. For
    /// example, 25 layers on 8 cores gives min(8, max(1, 2)) = 2 tasks; 5 layers gives 1.
    /// </summary>
    private static void PolygonConstruct(List<MeshProcessingLayer> layers)
    {
        // Adaptive batch size based on layer complexity
        var parallelism = Math.Min(
            Environment.ProcessorCount,
            Math.Max(1, layers.Count / 10)
        );

        var parallelOptions = new ParallelOptions
        {
            MaxDegreeOfParallelism = parallelism
        };

        // Create batches that balance memory usage and processing efficiency
        var partitioner = Partitioner.Create(layers, true);
        Parallel.ForEach(partitioner, parallelOptions, layer =>
        {
            layer.MakePolygonsWithGrid();
        });
    }
    #endregion 
    

    #region Profile

    /// <summary>
    /// Each layup rule gets its own session set, derived from the base set and that rule. For every
    /// height the callback picks the matching rule, trying rules in ascending Priority order, and
    /// falls back to the base set when no rule matches.
    /// </summary>
    public static List<LayerData> GetLayerDataForModel(ITriangleModel triangleModel, SessionSet sessionSet,
        int modelMax)
    {
        // Stays null when the model has no layup rules. A repeated rule would make ToDictionary
        // throw.
        var layupRules = triangleModel.LayupRules?.ToDictionary(x => x, x => new SessionSet(sessionSet, x));
        return _GetLayerData(SupplyProfile, sessionSet, modelMax);
        
        SessionSet SupplyProfile(double z)
        {
            var rule = layupRules is not null
                ? triangleModel.GetLayerRuleInZ(z, layupRules.Keys.OrderBy(x => x.Priority).ToArray())
                : null;
            // A rule returned by GetLayerRuleInZ is one of the dictionary keys, so this lookup
            // finds an entry.
            return rule is not null ? layupRules[rule] : sessionSet;
        }
    }

    /// <summary>
    /// Layer heights and thicknesses come from the base sessionSet. Every height then gets the same
    /// mask session set, which is also returned to the caller.
    /// </summary>
    public static (List<LayerData>, SessionSet) GetLayerDataForMask(ITriangleMask triangleMask,
        SessionSet sessionSet, int modelMax)
    {
        // Without a mask rule, the mask simply uses the base set.
        var maskSessionset = triangleMask.MaskRule is null ? sessionSet : new SessionSet(sessionSet, triangleMask.MaskRule);
        return (_GetLayerData(SupplyProfile, sessionSet, modelMax), maskSessionset);
        
        SessionSet SupplyProfile(double _)
        {
            return maskSessionset;
        }
    }
    
    /// <summary>
    /// All heights passed to supplySessionSet are in micrometres, while AbsoluteZMM is in
    /// millimetres. Thicknesses and fiber settings come from baseSessionSet; the per-height
    /// callback supplies each layer's own flags.
    /// </summary>
    private static List<LayerData> _GetLayerData(Func<double, SessionSet> supplySessionSet, SessionSet baseSessionSet, int modelMax)
    {
        #region Layer Generation Numbers
        // The micrometre values are the millimetre values × 1000, truncated to int. For example,
        // 0.2 mm becomes 200 µm.
        var profileMacroLayerThicknessUm = (int)(baseSessionSet.Profile.MacroLayerHeight * 1000.0);
        double profileMacroLayerThickness = baseSessionSet.Profile.MacroLayerHeight;
        int profileFirstLayerThicknessUm = (int)(baseSessionSet.Profile.FLThickness * 1000.0);
        double profileFirstLayerThickness = baseSessionSet.Profile.FLThickness;
        int profileFiberFirstLayerThicknessUm = (int)(baseSessionSet.Profile.FiberFLThickness * 1000.0);
        double profileFiberFirstLayerThickness = baseSessionSet.Profile.FiberFLThickness;
        var profileFiberBottomLayerCount = baseSessionSet.Profile.InfillSBottomLayerCount;
        bool profileGenerateFiberInfill = baseSessionSet.Profile.GenerateFiberInfill;
        bool profileGenerateFiberPerimeter = baseSessionSet.Profile.GenerateFiberPerimeters;
        #endregion


        // With no fiber bottom layers but fiber generation on, the fiber first-layer thickness
        // replaces the normal first layer and is then zeroed, so it is not counted a second time.
        if (profileFiberBottomLayerCount == 0)
        {
            if (profileGenerateFiberInfill
                || profileGenerateFiberPerimeter)
            {
                profileFirstLayerThickness = profileFiberFirstLayerThickness;
                profileFirstLayerThicknessUm = profileFiberFirstLayerThicknessUm;
                profileFiberFirstLayerThickness = 0;
                profileFiberFirstLayerThicknessUm = 0;
            }
        }
        
        
        // Only the non-fiber path uses this count. Example: modelMax 10000, first layer 300, macro
        // 1000 gives ceil(9.7) = 10 layers.
        var layerCount = (int)Math.Ceiling((double)(modelMax - profileFirstLayerThicknessUm) / profileMacroLayerThicknessUm);
        var sliceCount =0;
        
        if (profileFiberFirstLayerThicknessUm == 0)
        {
            // Only the fiber path uses this count. With the same numbers and no fiber first layer:
            // ceil(9.7) + ceil(0.3) + 1 = 12. With a 500 µm fiber first layer the else branch
            // gives ceil(9.2) + ceil(0.5) + 1 = 12.
            sliceCount = (int)Math.Ceiling((double)(modelMax - profileFirstLayerThicknessUm - profileFiberFirstLayerThicknessUm) / profileMacroLayerThicknessUm)
                + (int)Math.Ceiling((double)profileFirstLayerThicknessUm / profileMacroLayerThicknessUm)
                + 1;
        }
        else
        {
            sliceCount = (int)Math.Ceiling((double)(modelMax - profileFirstLayerThicknessUm - profileFiberFirstLayerThicknessUm) / profileMacroLayerThicknessUm)
                + (int)Math.Ceiling((double)profileFiberFirstLayerThicknessUm / profileMacroLayerThicknessUm)
                + 1;
        }
        
        // When true, the first layer is forced to INSET0|INFILL_P, and later layers are filtered
        // in the non-fiber loop.
        var allowedToGenerateFirstLayer = baseSessionSet.Profile.IsSpiralVase;
        var firstSessionSet = supplySessionSet((double)profileFirstLayerThicknessUm);
        var firstLayerData = new LayerData
        {
            AbsoluteZMM = profileFirstLayerThickness,
            SessionSet = firstSessionSet
        };
        // Each pair holds a generate flag and a subdivision ratio. These pairs are taken once from
        // the first layer's session set and reused for every later layer; only the fiber pairs are
        // rebuilt per layer.
        var layerDataFirstShell = firstSessionSet.Profile.Inset0Generate
            ? new KeyValuePair<bool, int>(true, firstSessionSet.Profile.Inset0RatioToMacro)
            : new KeyValuePair<bool, int>(false, 0);
        var layerDataSecondShell = firstSessionSet.Profile.InsetXPGenerate
            ? new KeyValuePair<bool, int>(true, firstSessionSet.Profile.InsetXPRatioToMacro)
            : new KeyValuePair<bool, int>(false, 0);
        var layerDataGenerateInnerInfill = firstSessionSet.Profile.InfillGenerate
            ? new KeyValuePair<bool, int>(true, firstSessionSet.Profile.InfillRatioToMacro)
            : new KeyValuePair<bool, int>(false, 0);
        var layerDataGenerateSupport = firstSessionSet.Profile.GenerateSupport
            ? new KeyValuePair<bool, int>(true, firstSessionSet.Profile.SupportThickRatioToMacro)
            : new KeyValuePair<bool, int>(false, 0);

        if (allowedToGenerateFirstLayer)
        {
            firstLayerData.LayerEntity = LayerEntity.INSET0 | LayerEntity.INFILL_P;
        }
        else
        {
            if (firstSessionSet.Profile.Inset0Generate) firstLayerData.LayerEntity |= LayerEntity.INSET0;
            if (firstSessionSet.Profile.InsetXPGenerate) firstLayerData.LayerEntity |= LayerEntity.INSET_XP;
            if (firstSessionSet.Profile.InfillGenerate) firstLayerData.LayerEntity |= LayerEntity.INFILL_P;
            if (firstSessionSet.Profile.GenerateSupport) firstLayerData.LayerEntity |= LayerEntity.SUPPORT_THICK;
            if (firstSessionSet.Profile.AllowGenerateFiber) firstLayerData.LayerEntity |= LayerEntity.FIBER;
        }

        var layerList = new List<LayerData>
        {
            firstLayerData
        };


        // The fiber path walks sliceCount steps. Slice i == bottom count − 1 holds the fiber first
        // layer, and every step after it is shifted up by that layer's thickness.
        if (profileGenerateFiberPerimeter || profileGenerateFiberInfill)
        {
            for (var i = 0; i < sliceCount; i++)
            {
                double currentZ = 0.0;

                // Both branches up to bottom count − 2 give the same value. Example: bottom count
                // 3, first layer 300, fiber first layer 500, macro 1000 gives i = 0 → 1300, i = 1
                // → 2300, i = 2 → 2800, i = 3 → 3800 µm.
                if (i < profileFiberBottomLayerCount - 2)
                {
                    currentZ = profileFirstLayerThicknessUm + ((i + 1) * profileMacroLayerThicknessUm);
                }
                else if (i == profileFiberBottomLayerCount - 2)
                {
                    currentZ = profileFirstLayerThicknessUm + ((i + 1) * profileMacroLayerThicknessUm);
                }
                else if (i > profileFiberBottomLayerCount - 2)
                {
                    currentZ = profileFirstLayerThicknessUm + profileFiberFirstLayerThicknessUm + (i * profileMacroLayerThicknessUm);
                }
                
                
                // The base height in millimetres that sub-layer offsets are added to. With the
                // same numbers: i = 0 → 0.3, 1 → 1.3, 2 → 2.3, 3 → 0.3 + 0.5 + 2 = 2.8.
                var currentZStep = 0.0;
                if (i < profileFiberBottomLayerCount - 1)
                {
                    currentZStep = profileFirstLayerThickness + i * profileMacroLayerThickness;
                }
                else if (i == profileFiberBottomLayerCount - 1)
                {
                    currentZStep = profileFirstLayerThickness + i * profileMacroLayerThickness;
                }
                else if (i > profileFiberBottomLayerCount - 1)
                {
                    currentZStep = profileFirstLayerThickness + profileFiberFirstLayerThickness + (i - 1) * profileMacroLayerThickness;
                }

                var layerSessionSet = supplySessionSet(currentZ);

                var fiberOrderMap = layerSessionSet.Profile.AllowGenerateFiber 
                    ? new KeyValuePair<bool, int>(true, 1) 
                    : new KeyValuePair<bool, int>(false, 0);
                
                var outsideFiberOrderMap = layerSessionSet.Profile.AllowGenerateFiber 
                    ? new KeyValuePair<bool, int>(true, 1)
                    : new KeyValuePair<bool, int>(false, 0);

                // When the bottom count is 0, the else branch skips i = 0, because currentZStep
                // there is first layer − macro, which lies below the first layer.
                if (profileFiberBottomLayerCount != 0)
                {
                    // Every step except the fiber first layer is split into one full macro layer's
                    // worth of sub-layers above currentZStep.
                    if (i != (profileFiberBottomLayerCount - 1))
                    {
                        var layers = GetValueToMacro(
                            profileMacroLayerThickness,
                            layerDataFirstShell,
                            layerDataSecondShell,
                            fiberOrderMap,
                            layerDataGenerateInnerInfill,
                            outsideFiberOrderMap,
                            layerDataGenerateSupport
                        ).OrderBy(x => x.Key);
                        
                        foreach (var layerMap in layers)
                        {
                            var resultLoopValue = currentZStep + layerMap.Key;
                            var fiberAndMacroLayerLoopValue = (int)(resultLoopValue * 1000.0);
                            var sliceSessionSet = supplySessionSet(fiberAndMacroLayerLoopValue);

                            var lastLayerData = new LayerData
                            {
                                AbsoluteZMM = resultLoopValue,
                                LayerEntity = layerMap.Value,
                                SessionSet = sliceSessionSet
                            };

                            layerList.Add(lastLayerData);
                        }
                    }
                    else
                    {
                        // The fiber first layer only keeps sub-layers that fit within its own
                        // thickness. The list is sorted, so the last entry handled is the highest
                        // one.
                        var layers = GetValueToMacroFList(
                            profileMacroLayerThickness,
                            profileFiberFirstLayerThickness,
                            layerDataFirstShell,
                            layerDataSecondShell,
                            fiberOrderMap,
                            layerDataGenerateInnerInfill,
                            outsideFiberOrderMap,
                            layerDataGenerateSupport
                        ).OrderBy(x => x.Key).ToList();
                        
                        // Ends up describing the highest entry. If that entry closes the macro
                        // layer, it also gets FIBER.
                        var lastIsMacro = false;
                        foreach (var layerMap in layers)
                        {
                            var resultLoopValue = currentZStep + layerMap.Key;
                            var fiberAndMacroLayerLoopValue = (int)(resultLoopValue * 1000.0);
                            var sliceSessionSet = supplySessionSet(fiberAndMacroLayerLoopValue);

                            lastIsMacro = (layerMap.Value & LayerEntity.MACRO) != 0;

                            var lastLayerData = new LayerData
                            {
                                AbsoluteZMM = resultLoopValue,
                                LayerEntity = layerMap.Value,
                                SessionSet = sliceSessionSet
                            };

                            if (lastIsMacro)
                            {
                                lastLayerData.LayerEntity |= LayerEntity.FIBER;
                            }
                            
                            layerList.Add(lastLayerData);
                        }

                        // If nothing was generated, or the highest entry is not a macro layer, a
                        // closing macro layer is added at currentZ. With the numbers above, at i =
                        // 2 that is 2800 µm = 2.3 + 0.5 mm, the top of the fiber first layer.
                        if (!lastIsMacro)
                        {
                            // Add the missing 0 layers case fiber is not included
                            var lastLayerData = new LayerData
                            {
                                AbsoluteZMM = currentZ / 1000.0,
                                SessionSet = layerSessionSet
                            };

                            if (layerSessionSet.Profile.Inset0Generate)
                                lastLayerData.LayerEntity |= LayerEntity.INSET0;
                            if (layerSessionSet.Profile.InsetXPGenerate)
                                lastLayerData.LayerEntity |= LayerEntity.INSET_XP;
                            if (layerSessionSet.Profile.InfillGenerate)
                                lastLayerData.LayerEntity |= LayerEntity.INFILL_P;
                            if (layerSessionSet.Profile.GenerateSupport)
                                lastLayerData.LayerEntity |= LayerEntity.SUPPORT_THICK;
                            
                            if (layerSessionSet.Profile.AllowGenerateFiber)
                                lastLayerData.LayerEntity |= LayerEntity.FIBER;

                            lastLayerData.LayerEntity |= LayerEntity.MACRO;
                            layerList.Add(lastLayerData);
                        }
                    }
                }
                else
                {
                    // Here currentZStep = first layer + (i − 1) × macro, so i = 1 starts exactly
                    // at the first layer's top.
                    if (i > 0)
                    {
                        var layers = GetValueToMacro(
                            profileMacroLayerThickness,
                            layerDataFirstShell,
                            layerDataSecondShell,
                            fiberOrderMap,
                            layerDataGenerateInnerInfill,
                            outsideFiberOrderMap,
                            layerDataGenerateSupport
                        ).OrderBy(x => x.Key);              
                        foreach (var layerMap in layers)
                        {
                            var resultLoopValue = currentZStep + layerMap.Key;
                            var fiberAndMacroLayerLoopValue = (int)(resultLoopValue * 1000.0);
                            var sliceSessionSet = supplySessionSet(fiberAndMacroLayerLoopValue);

                            var lastLayerData = new LayerData
                            {
                                AbsoluteZMM = resultLoopValue,
                                LayerEntity = layerMap.Value,
                                SessionSet = sliceSessionSet
                            };

                            layerList.Add(lastLayerData);
                        }
                    }
                }
            }
        }
        else
        {
            // Plain path: each step fills one macro layer above the first layer. Example: first
            // layer 0.3 mm, macro 1.0, INSET0 ratio 2, infill ratio 1 gives sub-layers at 0.8
            // (INSET0) and 1.3 (INSET0|INFILL_P|MACRO) for i = 0.
            for (var i = 0; i < layerCount; i++)
            {
                #region Calculate Z
                var currentLayer = i + 1;
                // currentPoint is the top of this macro layer in µm and is used to choose its
                // session set. loopValue is the layer's base in mm.
                var currentPoint = profileFirstLayerThicknessUm + (currentLayer * profileMacroLayerThicknessUm);
                var sessionSet = supplySessionSet(currentPoint);
                
                var loopValue = profileMacroLayerThickness * i;
                loopValue += profileFirstLayerThickness;
                
                #endregion
                
                var fiberOrderMap = sessionSet.Profile.AllowGenerateFiber 
                    ? new KeyValuePair<bool, int>(true, 1) 
                    : new KeyValuePair<bool, int>(false, 0);
                    
                var outsideFiberOrderMap = sessionSet.Profile.AllowGenerateFiber 
                    ? new KeyValuePair<bool, int>(true, 1)
                    : new KeyValuePair<bool, int>(false, 0);

                var map = GetValueToMacro(
                    profileMacroLayerThickness,
                    layerDataFirstShell,
                    layerDataSecondShell,
                    fiberOrderMap,
                    layerDataGenerateInnerInfill,
                    outsideFiberOrderMap,
                    layerDataGenerateSupport
                ).OrderBy(x => x.Key);

                foreach (var layerMap in map)
                {
                    var resultLoopValue = loopValue + layerMap.Key;
                    var isMacro = (layerMap.Value & LayerEntity.MACRO) != 0;
                    var isInset0 = (layerMap.Value & LayerEntity.INSET0) != 0;
                    var isInfill = (layerMap.Value & LayerEntity.INFILL_P) != 0;

                    // In this mode, macro layers below the bottom count keep only entries carrying
                    // INSET0 or INFILL_P, with all their flags. Above that, only INSET0 entries
                    // are kept, reduced to INSET0 plus MACRO where present.
                    if (allowedToGenerateFirstLayer)
                    {
                        if (currentLayer < profileFiberBottomLayerCount)
                        {
                            if (isInset0 || isInfill)
                            {
                                var sliceZUM = (int)(resultLoopValue * 1000.0);
                                var sliceSessionSet = supplySessionSet(sliceZUM);

                                var sliceLayerData = new LayerData
                                {
                                    AbsoluteZMM = resultLoopValue,
                                    LayerEntity = layerMap.Value,
                                    SessionSet = sliceSessionSet
                                };

                                layerList.Add(sliceLayerData);
                            }

                            continue;
                        }
                        
                        if (isInset0)
                        {
                            var sliceZUM = (int)(resultLoopValue * 1000.0);
                            var sliceSessionSet = supplySessionSet(sliceZUM);

                            var sliceLayerData = new LayerData
                            {
                                AbsoluteZMM = resultLoopValue,
                                LayerEntity = LayerEntity.INSET0,
                                SessionSet = sliceSessionSet
                            };

                            // add macro and leave INSET0
                            if (isMacro)
                            {
                                sliceLayerData.LayerEntity |= LayerEntity.MACRO;
                            }

                            layerList.Add(sliceLayerData);
                        }
                    }
                    else
                    {
                        var sliceZUM = (int)(resultLoopValue * 1000.0);
                        var sliceSessionSet = supplySessionSet(sliceZUM);

                        var sliceLayerData = new LayerData
                        {
                            AbsoluteZMM = resultLoopValue,
                            LayerEntity = layerMap.Value,
                            SessionSet = sliceSessionSet
                        };

                        layerList.Add(sliceLayerData);
                    }
                }
            }
        }

        // number the slices as the micro layers count them: Index is the macro layer (the first layer is 0), SliceIndex the place in it
        layerList = layerList.OrderBy(x => x.AbsoluteZUM).ToList();
        var macroIndex = 0;
        var sliceIndex = 0;
        // Example with heights 0.3 (first), 0.8, 1.3 (MACRO), 1.8, 2.3 (MACRO): the
        // Index/SliceIndex pairs are 0/0, 1/0, 1/1, 2/0, 2/1. The first entry always closes macro
        // layer 0.
        for (var i = 0; i < layerList.Count; i++)
        {
            var layerData = layerList[i];
            layerData.Index = macroIndex;
            layerData.SliceIndex = sliceIndex++;
            // The modified copy is stored back into the list, so the new numbering is kept if
            // LayerData is a value type.
            layerList[i] = layerData;

            if (i == 0 || (layerData.LayerEntity & LayerEntity.MACRO) != 0)
            {
                macroIndex++;
                sliceIndex = 0;
            }
        }

        return layerList;
    }

    /// <summary>
    /// Maps a height offset inside one macro layer to the OR of all entities printed at that
    /// offset. An entity with ratio n appears at macro × k / n for k = 1..n, rounded to 4 decimals.
    /// </summary>
    private static Dictionary<double, LayerEntity> GetValueToMacro(double macroHeight, KeyValuePair<bool, int> firstShell,
        KeyValuePair<bool, int> secondShell, KeyValuePair<bool, int> fiber, KeyValuePair<bool, int> innerInfill, KeyValuePair<bool, int> outsideFiber,
        KeyValuePair<bool, int> support)
    {
        var dictionary = new Dictionary<double, LayerEntity>();
        // Entities that land on the same offset share one entry. For example, INSET0 ratio 2 and
        // INFILL_P ratio 1 with macro 1.0 give {0.5: INSET0, 1.0: INSET0|INFILL_P}.
        void AddEntity(double key, LayerEntity entity) => dictionary[key] = dictionary.TryGetValue(key, out var added) ? added | entity : entity;
        
        if (firstShell.Key)
        {
            double step = macroHeight / (double)firstShell.Value;
            int i = 1;
            while (i <= firstShell.Value)
            {
                double key = Math.Round(step * (double)i, 4);
                AddEntity(key, LayerEntity.INSET0);
                i++;
            }
        }

        if (secondShell.Key)
        {
            double step = macroHeight / (double)secondShell.Value;
            int i = 1;
            while (i <= secondShell.Value)
            {
                var key = Math.Round(step * (double)i, 4);
                AddEntity(key, LayerEntity.INSET_XP);
                i++;
            }
        }

        if (fiber.Key)
        {
            double step = macroHeight / (double)fiber.Value;
            int i = 1;
            while (i <= fiber.Value)
            {
                var key = Math.Round(step * (double)i, 4);
                AddEntity(key, LayerEntity.FIBER);
                i++;
            }
        }

        if (outsideFiber.Key)
        {
            double step = macroHeight / (double)outsideFiber.Value;
            int i = 1;
            while (i <= outsideFiber.Value)
            {
                var key = Math.Round(step * (double)i, 4);
                AddEntity(key, LayerEntity.FIBER);
                i++;
            }
        }

        if (innerInfill.Key)
        {
            double step = macroHeight / (double)innerInfill.Value;
            int i = 1;
            while (i <= innerInfill.Value)
            {
                var key = Math.Round(step * (double)i, 4);
                AddEntity(key, LayerEntity.INFILL_P);
                i++;
            }
        }

        if (support.Key)
        {
            var step = macroHeight / (double)support.Value;
            int i = 1;
            while (i <= support.Value)
            {
                var key = Math.Round(step * (double)i, 4);
                AddEntity(key, LayerEntity.SUPPORT_THICK);
                i++;
            }
        }

        // At least one enabled entity must produce a key equal to macroHeight. If none does,
        // reading the missing entry throws KeyNotFoundException.
        dictionary[macroHeight] |= LayerEntity.MACRO;

        return dictionary;
    }

    /// <summary>
    /// Like GetValueToMacro, but it only keeps offsets up to firstLayerHeight and marks MACRO only
    /// when some offset equals it exactly.
    /// </summary>
    private static Dictionary<double, LayerEntity> GetValueToMacroFList(double macroHeight, double firstLayerHeight,
        KeyValuePair<bool, int> firstShell, KeyValuePair<bool, int> secondShell, KeyValuePair<bool, int> fiber, KeyValuePair<bool, int> innerInfill,
        KeyValuePair<bool, int> outsideFiber, KeyValuePair<bool, int> support)
    {
        var dictionary = new Dictionary<double, LayerEntity>();
        void AddEntity(double key, LayerEntity entity) => dictionary[key] = dictionary.TryGetValue(key, out var added) ? added | entity : entity;
        
        if (firstShell.Key)
        {
            var step = macroHeight / (double)firstShell.Value;
            // Example: macro 1.0, ratio 2 gives step 0.5. A first-layer height of 0.5 allows one
            // key, 0.5, which is later marked MACRO. A height of 0.3 gives floor(0.6) = 0 keys.
            var limit = Math.Floor(firstLayerHeight / step);
            for (int i = 1; i <= limit; i++)
            {
                var key = Math.Round(step * (double)i, 4);
                AddEntity(key, LayerEntity.INSET0);
            }
        }

        if (secondShell.Key)
        {
            var step = macroHeight / (double)secondShell.Value;
            var limit = Math.Floor(firstLayerHeight / step);
            for (int i = 1; i <= limit; i++)
            {
                var key = Math.Round(step * (double)i, 4);
                AddEntity(key, LayerEntity.INSET_XP);
            }
        }

        if (innerInfill.Key)
        {
            var step = macroHeight / (double)innerInfill.Value;
            var limit = Math.Floor(firstLayerHeight / step);
            for (int i = 1; i <= limit; i++)
            {
                var key = Math.Round(step * (double)i, 4);
                AddEntity(key, LayerEntity.INFILL_P);
            }
        }

        if (support.Key)
        {
            var step = macroHeight / (double)support.Value;
            var limit = Math.Floor(firstLayerHeight / step);
            for (int i = 1; i <= limit; i++)
            {
                var key = Math.Round(step * (double)i, 4);
                AddEntity(key, LayerEntity.SUPPORT_THICK);
            }
        }
        
        // This is an exact double comparison after rounding. When nothing matches, the caller adds
        // the closing macro layer itself.
        if (dictionary.ContainsKey(firstLayerHeight))
        {
            dictionary[firstLayerHeight] |= LayerEntity.MACRO;
        }
        
        return dictionary;
    }
    #endregion

    /// <summary>
    /// Each island is a list whose element 0 is the outline and whose other elements are holes, so
    /// every island needs at least one polygon. The outline and the holes are offset by separate
    /// amounts, then all results are regrouped into islands.
    /// </summary>
    public static List<List<List<IntPoint>>> ProcessIslandExpansion(List<List<List<IntPoint>>> islands,
        int outerExpansion = 0, int holesExpansion = 0)
    {
        // With no expansion the same list instance is returned, not a copy.
        if (outerExpansion == 0 && holesExpansion == 0)
        {
            return islands;
        }

        var expandedPolygons = new List<List<IntPoint>>();
        foreach (var island in islands)
        {
            var islandPolygons = new List<List<IntPoint>>();

            if (outerExpansion != 0)
            {
                // The outline alone is offset by outerExpansion and may split into several
                // polygons.
                var outline = PolygonHelper.Offset(island[0], (long)outerExpansion, 10, false);
                // If the offset leaves nothing, the whole island is dropped, holes included.
                if (!SafeListExtension.TrueAny(outline))
                {
                    continue;
                }

                islandPolygons.AddRange(outline);
            }
            else
            {
                islandPolygons.Add(island[0]);
            }

            if (holesExpansion != 0)
            {
                // The offset holes are subtracted from the outline polygons and the results
                // flattened. This replaces adding the holes as separate polygons.
                var holes = PolygonHelper.Offset(island.Skip(1).ToList(), (long)holesExpansion, 10, false);
                islandPolygons = PolygonHelper.Flatten<List<IntPoint>>(
                    PolygonHelper.Difference(islandPolygons, holes, 10, false, false));
            }
            else
            {
                islandPolygons.AddRange(island.Skip(1));
            }

            expandedPolygons.AddRange(islandPolygons);
        }

        // Outlines and holes from all islands are mixed in one flat list, so island membership is
        // rebuilt from the geometry itself.
        return PolygonHelper.ProcessIntoSeparateIsland(expandedPolygons);
    }
}
