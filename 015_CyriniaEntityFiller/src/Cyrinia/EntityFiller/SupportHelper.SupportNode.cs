using Cyrinia.Aura.Engine.Util.GeometryBasics;
using MSClipperLib;
using System;
using System.Collections.Generic;
using System.Threading;
using Point = MSClipperLib.IntPoint;
using Polygons = System.Collections.Generic.List<System.Collections.Generic.List<MSClipperLib.IntPoint>>;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        /// <summary>
        /// Represents a node in the support tree
        /// </summary>
        public partial class SupportNode : ICloneable, IEquatable<SupportNode>
        {
            #region Properties

            /// <summary>
            /// Is this node an unsupported leaf node (a top node that hasn't been connected yet)
            /// </summary>
            public bool IsUnsupportedLeaf { get; set; }

            private static double defaultWeight;

            public static readonly SupportNode NoParent;

            private static int idCounter;

            private double? optionalDistance;

            /// <summary>
            /// Scalar factor for diameter angle.
            /// </summary>
            public static double DiameterAngleScaleFactor 
            { 
                get => defaultWeight; 
                set => defaultWeight = value; 
            }

            #region Static Methods

            public static int GetNextId()
            {
                // Interlocked keeps ids unique when nodes are created on several threads. The
                // first id after a reset is 1.
                return Interlocked.Increment(ref idCounter);
            }

            public static void ResetIdCounter()
            {
                // Resetting while other threads create nodes can hand out ids that were already
                // used.
                idCounter = 0;
            }

            #endregion

            #region Position and Movement

            /// <summary>
            /// Position and movement related properties
            /// </summary>
            public int Id { get; set; }
            public Point2D Position { get; set; } = Point2D.Zero;
            public Point2D Movement { get; set; } = Point2D.Zero;
            public Point2D MergePosition { get; set; }
            public Point2D SkinDirection { get; set; } = Point2D.Zero;

            #endregion

            #region Node Properties

            public double Radius { get; set; }
            public double MaxMoveDistance { get; set; }
            public int LayerIndex { get; set; }
            public int DistanceToTop { get; set; }
            public double DistanceToTopMM { get; set; }
            public double PrintZ { get; set; }
            public double Height { get; set; }
            public int Distance { get; set; }
            public int SupportRoofLayersBelow { get; set; }
            /// <summary>
            /// New nodes are assumed to reach the build plate until a constructor or caller says
            /// otherwise.
            /// </summary>
            public bool ToBuildplate { get; set; } = true;
            public TreeNodeType Type { get; set; }
            public ExPolygon SupportArea { get; set; }
            public Polygons Overhang { get; set; }
            public double OriginArea { get; set; }
            #region Methods

            /// <summary>
            /// Get the support area size in square millimeters
            /// </summary>
            public double SupportAreaSize
            {
                get
                {
                    // A null or empty area has size 0 without calling the geometry code.
                    if (SupportArea == null || SupportArea.IsEmpty())
                        return 0;

                    try
                    {
                        // Only the outer contour is measured, so holes do not reduce the size. The
                        // 1,000,000 divisor turns a contour area of 1,000,000 units into 1.0.
                        return GeometryUtils.CalculatePolygonArea(SupportArea.contour) / 1000000.0;
                    }
                    catch
                    {
                        // Any failure in the area calculation is reported as 0, the same as an
                        // empty area.
                        return 0;
                    }
                }
            }
            #endregion
            #region Node State Properties

            /// <summary>
            /// Is this node valid?
            /// </summary>
            public bool Valid { get; set; } = true;

            /// <summary>
            /// Whether the branch radius is fading
            /// </summary>
            public bool Fading { get; set; }

            /// <summary>
            /// Has this node been processed?
            /// </summary>
            public bool IsProcessed { get; set; }

            /// <summary>
            /// Is this node a corner node?
            /// </summary>
            public bool IsCorner { get; set; }

            /// <summary>
            /// Whether this node needs an extra wall offset
            /// </summary>
            public bool NeedExtraWall { get; set; }

            /// <summary>
            /// Whether this node is a sharp tail
            /// </summary>
            public bool IsSharpTail { get; set; }

            /// <summary>
            /// Status of the node in the tree structure
            /// </summary>
            public NodeStatus Status { get; set; }

            /// <summary>
            /// Whether this node has been visited during traversal
            /// </summary>
            public bool Visited { get; set; }

            #endregion

            #region Tree Structure

            /// <summary>
            /// Reference to the parent node
            /// </summary>
            public SupportNode Parent { get; set; }

            /// <summary>
            /// List of parent nodes
            /// </summary>
            public List<SupportNode> Parents { get; set; } = new List<SupportNode>();

            /// <summary>
            /// Child node
            /// </summary>
            public SupportNode Child { get; set; }

            /// <summary>
            /// List of child nodes
            /// </summary>
            public List<SupportNode> Children { get; set; } = new List<SupportNode>();

            #endregion

            #region Node Relationships

            /// <summary>
            /// Merged neighbors
            /// </summary>
            public List<SupportNode> MergedNeighbors { get; set; } = new List<SupportNode>();

            /// <summary>
            /// Weight of the node
            /// </summary>
            public double Weight { get; set; } = 1.0;

            /// <summary>
            /// Priority of the node
            /// </summary>
            public int Priority { get; set; }

            #endregion

            #region Metadata

            /// <summary>
            /// Tag of the node
            /// </summary>
            public string Tag { get; set; } = string.Empty;

            /// <summary>
            /// Custom data that can be attached to the node
            /// </summary>
            public Dictionary<string, object> CustomData { get; set; } = new Dictionary<string, object>();

            #endregion
            #endregion
            #endregion
            #region Constructors

            /// <summary>
            /// Creates a new support node
            /// </summary>
            public SupportNode()
            {
                Id = GetNextId();
            }

            /// <summary>
            /// Creates a new support node with specified position
            /// </summary>
            public SupportNode(Point2D position, int layerIndex = 0)
            {
                Id = GetNextId();
                Position = position;
                LayerIndex = layerIndex;
            }

            /// <summary>
            /// Creates a new support node with specified position and radius
            /// </summary>
            public SupportNode(Point2D position, int layerIndex, double radius)
            {
                Id = GetNextId();
                Position = position;
                LayerIndex = layerIndex;
                Radius = radius;
                Valid = true;
            }

            /// <summary>
            /// Creates a new support node with all basic properties
            /// </summary>
            public SupportNode(Point2D position, int distanceToTop, int layerIndex, 
                              int supportRoofLayersBelow, bool toBuildplate, SupportNode parent, 
                              double printZ, double height, double distanceToTopMM = 0, double radius = 0)
            {
                Id = GetNextId();
                Position = position;
                DistanceToTop = distanceToTop;
                LayerIndex = layerIndex;
                SupportRoofLayersBelow = supportRoofLayersBelow;
                ToBuildplate = toBuildplate;
                PrintZ = printZ;
                Height = height;
                // When no positive millimetre distance is passed, it is derived from the layer
                // count, e.g. 5 layers × 0.2 mm height = 1.0 mm.
                DistanceToTopMM = distanceToTopMM > 0 ? distanceToTopMM : distanceToTop * height;
                Radius = radius;
                // A parent is linked through SetParent only when one is given, so root nodes keep
                // no parent.
                if (parent != null)
                {
                    SetParent(parent);
                }
            }

            /// <summary>
            /// Creates a new support node with all available properties including support area
            /// </summary>
            public SupportNode(Point2D position, int distanceToTop, int layerIndex,
                              int supportRoofLayersBelow, bool toBuildplate, SupportNode parent,
                              double printZ, double height, double distanceToTopMM = 0, double radius = 0,
                              ExPolygon supportArea = null)
            {
                Id = GetNextId();
                Position = position;
                DistanceToTop = distanceToTop;
                LayerIndex = layerIndex;
                SupportRoofLayersBelow = supportRoofLayersBelow;
                ToBuildplate = toBuildplate;
                PrintZ = printZ;
                Height = height;
                // Same fallback as the constructor above: a zero or negative distanceToTopMM is
                // replaced by distanceToTop × height.
                DistanceToTopMM = distanceToTopMM > 0 ? distanceToTopMM : distanceToTop * height;
                Radius = radius;
                SupportArea = supportArea;
                if (parent != null)
                {
                    SetParent(parent);
                }
            }

            /// <summary>
            /// Copy constructor
            /// </summary>
            public SupportNode(SupportNode source)
            {
                // A null source still consumes an id and produces a node with default values.
                if (source == null)
                {
                    Id = GetNextId();
                    return;
                }

                Id = GetNextId();
                CopyFrom(source);
            }

            #endregion

            #region Methods

            /// <summary>
            /// Calculate the radius of this node based on diameter angle scale factor
            /// </summary>
            public double CalculateRadius(double tipRadius, double baseRadius, double branchAngleDegree)
            {
                // Nodes with no positive distance to the top keep the tip radius, so the angle is
                // never applied.
                if(DistanceToTopMM <= 0)
                    return tipRadius;

                // Converts degrees to radians and keeps the tangent, which is the horizontal
                // growth per unit of height. Near 90° this grows without bound, so the clamp below
                // is what keeps the radius finite.
                double diameterAngleRad = Math.Tan(branchAngleDegree * Math.PI / 180.0);
                // The scale factor is static and shared by every node, so changing it affects all
                // later radius calculations.
                double radius = tipRadius + DistanceToTopMM * diameterAngleRad * DiameterAngleScaleFactor;
                // The result always lies between tipRadius and baseRadius. For example, tip 0.5, 2
                // mm from the top, 45°, factor 1 gives 2.5, which is then capped at baseRadius.
                return Math.Min(baseRadius, Math.Max(tipRadius, radius));
            }
            /// <summary>
            /// Calculate the maximum move distance for this node
            /// </summary>
            public double CalculateMaxMoveDistance(double layerHeight, double branchAngleDegree, double supportWidth)
            {
                // Once a positive value has been stored, later calls return it and ignore their
                // arguments, so UpdateCalculatedProperties does not change it either.
                if (MaxMoveDistance > 0)
                    return MaxMoveDistance;

                double diameterAngleRad = Math.Tan(branchAngleDegree * Math.PI / 180.0);
                // The step per layer is the tangent times the layer height, capped at the support
                // width. For example, at 45° with a 0.2 mm layer and a 0.4 mm width the result is
                // min(0.2, 0.4) = 0.2.
                MaxMoveDistance = Math.Min(diameterAngleRad * layerHeight, supportWidth);
                return MaxMoveDistance;
            }

            /// <summary>
            /// Update calculated values
            /// </summary>
            public void UpdateCalculatedProperties(double tipRadius, double baseRadius,
                                                  double branchAngleDegree, double layerHeight, double supportWidth)
            {
                Radius = CalculateRadius(tipRadius, baseRadius, branchAngleDegree);

                // The layer-based distance is filled in only when Height is positive and no
                // millimetre distance is set yet.
                if (Height > 0 && DistanceToTopMM == 0)
                    DistanceToTopMM = DistanceToTop * Height;

                MaxMoveDistance = CalculateMaxMoveDistance(layerHeight, branchAngleDegree, supportWidth);
            }
            /// <summary>
/// Gets the maximum move distance based on print settings
/// </summary>
/// <param name="config">The tree support configuration</param>
/// <param name="layerHeight">Current layer height</param>
/// <param name="power">Power to raise the distance (1 for linear, 2 for squared)</param>
/// <returns>Maximum move distance in mm</returns>
public double GetMaxMoveDistance(TreeSupportConfig config, double layerHeight, int power = 1)
{
    // Unlike CalculateMaxMoveDistance, this uses the config angle, scales by WallCount and is not
    // cached. For example, 45° × 0.2 mm × 2 walls = 0.4, capped at SupportExtrusionWidth.
    double maxDist = Math.Tan(config.SupportAngleDegree * Math.PI / 180) * layerHeight * config.WallCount;
    maxDist = Math.Min(maxDist, config.SupportExtrusionWidth);
    // Only power 2 squares the value, e.g. 0.4 becomes 0.16. Any other power returns the linear
    // distance.
    return power == 2 ? maxDist * maxDist : maxDist;
}
            #endregion
        }
    }
}
