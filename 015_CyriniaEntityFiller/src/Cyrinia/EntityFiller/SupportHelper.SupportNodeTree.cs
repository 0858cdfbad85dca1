namespace Cyrinia.EntityFiller;
using System;
using System.Collections.Generic;
using System.Linq;
using MSClipperLib;

    public static partial class SupportHelper
    {
        /// <summary>
        /// Represents a node in the support tree structure
        /// </summary>
        public partial class SupportNode : ICloneable, IEquatable<SupportNode>
        {
            #region Methods

            /// <summary>
            /// Sets the parent of this node and updates the parent's children collection
            /// </summary>
            public void SetParent(SupportNode parent)
            {
                if (parent == null)
                    return;

                // Set new parent
                Parent = parent;
                if (!Parents.Contains(parent))
                    Parents.Add(parent);

                Type = parent.Type;
                if (this.Overhang == null)
                {
                    if (parent.Overhang != null)
                        this.Overhang = parent.Overhang;
                }
                if (this.SupportArea == null)
                {
                    if (parent.SupportArea != null)
                        this.SupportArea = new ExPolygon(parent.SupportArea);
                }

                if (this.DistanceToTopMM == 0 && parent.DistanceToTopMM > 0)
                    this.DistanceToTopMM = parent.DistanceToTopMM + this.Height;

                if (this.Radius == 0)
                {
                    if (parent.Radius > 0)
                    {
                        double HeightDelta = DistanceToTopMM - parent.DistanceToTopMM;
                        Radius = parent.Radius + HeightDelta * DiameterAngleScaleFactor;
                    }

                }

                parent.Child = this;
                if (!parent.Children.Contains(this))
                    parent.Children.Add(this);

                // Handle merged neighbors
                foreach (var neighbor in parent.MergedNeighbors)
                {
                    neighbor.Child = this;
                    if (!Parents.Contains(neighbor))
                        Parents.Add(neighbor);
                }

                this.IsSharpTail = parent.IsSharpTail;
                if (SkinDirection == Point2D.Zero && parent.SkinDirection != Point2D.Zero)
                    SkinDirection = parent.SkinDirection;
            }

            /// <summary>
            /// Adds a child to this node
            /// </summary>
            public void AddChild(SupportNode child)
            {
                if (child == null || child == this)
                    return;

                if (!Children.Contains(child))
                    Children.Add(child);

                if (Child == null)
                    Child = child;

                child.Parent = this;
                if (!child.Parents.Contains(this))
                    child.Parents.Add(this);
            }

            /// <summary>
            /// Removes a child from this node
            /// </summary>
            public void RemoveChild(SupportNode child)
            {
                if (child == null)
                    return;

                Children.Remove(child);

                if (Child == child)
                    Child = Children.FirstOrDefault();

                if (child.Parent == this)
                    child.Parent = child.Parents.FirstOrDefault(p => p.Id != this.Id);

                child.Parents.Remove(this);
            }

            /// <summary>
            /// Adds a merged neighbor to this node
            /// </summary>
            public void AddMergedNeighbor(SupportNode neighbor)
            {
                if (neighbor == null || neighbor == this)
                    return;

                if (!MergedNeighbors.Contains(neighbor))
                    MergedNeighbors.Add(neighbor);
                // Update any nodes that were merged with the neighbor to also merge with this node
                foreach (var merged in neighbor.MergedNeighbors.ToList())
                {
                    if (!MergedNeighbors.Contains(merged) && merged != this)
                        MergedNeighbors.Add(merged);
                }

                // Mark the neighbor as invalid
                neighbor.Valid = false;
                neighbor.Status = NodeStatus.Merged;
            }

            /// <summary>
            /// Removes all parent-child relationships
            /// </summary>
            public void ClearAllRelationships()
            {
                // Remove from parent
                if (Parent != null)
                    Parent.RemoveChild(this);

                // Make a copy of parents to avoid collection modification during iteration
                foreach (var parent in Parents.ToList())
                {
                    if (parent == null) continue;
                    parent.RemoveChild(this);
                }

                // Remove all children
                foreach (var child in Children.ToList())
                {
                    if (child == null) continue;
                    child.Parent = null;
                    child.Parents.Remove(this);
                }

                Parents.Clear();
                Child = null;
                MergedNeighbors.Clear();
                Children.Clear();
                Parent = null;
            }

            #endregion

            #region Properties

            /// <summary>
            /// Whether this node is a leaf (no children)
            /// </summary>
            public bool IsLeaf => Children.Count == 0 && Child == null;

            /// <summary>
            /// Whether this node is a root (no parents)
            /// </summary>
            public bool IsRoot => Parents.Count == 0 && Parent == null;

            /// <summary>
            /// Distance from this node to another node
            /// </summary>
            public double DistanceTo(SupportNode other)
            {
                if (other == null)
                    return double.MaxValue;

                return SupportHelper.GeometryUtils.Distance(Position, other.Position);
            }

            /// <summary>
            /// Distance from this node to a point
            /// </summary>
            public double DistanceTo(Point2D point)
            {
                return SupportHelper.GeometryUtils.Distance(Position, point);
            }

            /// <summary>
            /// Gets all descendants of this node (children, grandchildren, etc.)
            /// </summary>
            public IEnumerable<SupportNode> GetAllDescendants()
            {
                foreach (var child in Children)
                {
                    yield return child;

                    foreach (var descendant in child.GetAllDescendants())
                        yield return descendant;
                }
            }

            /// <summary>
            /// Gets all ancestors of this node (parent, grandparent, etc.)
            /// </summary>
            public IEnumerable<SupportNode> GetAllAncestors()
            {
                SupportNode current = Parent;
                while (current != null)
                {
                    yield return current;
                    current = current.Parent;
                }
            }

            /// <summary>
            /// Gets the depth of this node's subtree
            /// </summary>
            public int GetTreeDepth()
            {
                if (IsLeaf)
                    return 0;

                int maxDepth = 0;
                foreach (var child in Children)
                {
                    int childDepth = child.GetTreeDepth();
                    if (childDepth > maxDepth)
                        maxDepth = childDepth;
                }

                return maxDepth + 1;
            }

            /// <summary>
            /// Gets the number of descendants in this node's subtree
            /// </summary>
            public int GetDescendantCount()
            {
                if (IsLeaf)
                    return 0;

                int count = Children.Count;
                foreach (var child in Children)
                    count += child.GetDescendantCount();

                return count;
            }

            /// <summary>
            /// Gets the path from the root to this node
            /// </summary>
            public List<SupportNode> GetPathToRoot()
            {
                var path = new List<SupportNode> { this };

                SupportNode current = Parent;
                while (current != null)
                {
                    path.Insert(0, current);
                    current = current.Parent;
                }

                return path;
            }

            /// <summary>
            /// Marks this node and all descendants as unvisited
            /// </summary>
            public void ResetVisited()
            {
                Visited = false;
                foreach (var child in Children)
                    child.ResetVisited();
            }

            /// <summary>
            /// Determines if this node could merge with another node
            /// </summary>
            public bool CanMergeWith(SupportNode other, double maxDistance)
            {
                if (other == null || !other.Valid || !Valid)
                    return false;

                // Only nodes on the same layer can merge
                if (LayerIndex != other.LayerIndex)
                    return false;

                // Check distance
                return DistanceTo(other) < maxDistance;
            }

            /// <summary>
            /// Determines if this node is inside a support area
            /// </summary>
            public bool IsInArea(ExPolygon area)
            {
                if (area == null || area.IsEmpty())
                    return false;

                return SupportHelper.GeometryUtils.IsPointInExPolygon(Position, area);
            }

            /// <summary>
            /// Determines if this node is inside an island
            /// </summary>
            public bool IsInIsland(List<List<IntPoint>> island)
            {
                if (island == null || island.Count == 0)
                    return false;

                return SupportHelper.GeometryUtils.IsPointInIsland(Position, island);
            }

            /// <summary>
            /// Validates the integrity of this node
            /// </summary>
            public bool ValidateIntegrity()
            {
                try
                {
                    // Check basic properties
                    if (LayerIndex < 0 || DistanceToTop < 0)
                        return false;

                    if (Radius < 0 || Height < 0)
                        return false;

                    // Check parent-child relationship
                    if (Parent != null && !Parent.Children.Contains(this))
                        return false;

                    if (Child != null && !Child.Parents.Contains(this))
                        return false;

                    // Check multi-parent relationships
                    foreach (var parent in Parents)
                    {
                        if (!parent.Children.Contains(this))
                            return false;
                    }

                    // Check children & multi-child relationships
                    foreach (var child in Children)
                    {
                        if (!child.Parents.Contains(this))
                            return false;
                    }

                    return true;
                }
                catch
                {
                    return false;
                }
            }

            #endregion

            #region Transformation Methods

            /// <summary>
            /// Moves this node to a new position
            /// </summary>
            public void MoveTo(Point2D newPosition)
            {
                // Calculate movement vector
                Movement = new Point2D(
                    newPosition.X - Position.X,
                    newPosition.Y - Position.Y
                );

                // Update position
                Position = newPosition;
            }

            /// <summary>
            /// Moves this node by an offset
            /// </summary>
            public void MoveBy(Point2D offset)
            {
                Position = new Point2D(
                    Position.X + offset.X,
                    Position.Y + offset.Y
                );

                Movement = new Point2D(
                    Movement.X + offset.X,
                    Movement.Y + offset.Y
                );
            }

            /// <summary>
            /// Merges another node into this one
            /// </summary>
            public void Merge(SupportNode other)
            {
                if (other == null || other == this)
                    return;

                // Add to merged neighbors
                AddMergedNeighbor(other);

                if (SupportArea != null && other.SupportArea != null)
                {
                    try
                    {
                        // Union the support areas
                        var unionResult = SupportHelper.GeometryUtils.UnionEx(
                              new ExPolygons { SupportArea, other.SupportArea }, MSClipperLib.PolyFillType.pftNonZero);

                        if (unionResult != null && unionResult.Count > 0)
                            SupportArea = unionResult[0];
                    }
                    catch { }
                }
                else if (SupportArea == null && other.SupportArea != null)
                {
                    SupportArea = new ExPolygon(other.SupportArea);
                }

                if (Type == TreeNodeType.ePolygon && other.Type == TreeNodeType.ePolygon)
                {
                    if (Overhang != null && other.Overhang != null)
                    {
                        // Union the overhang polygons
                        try
                        {
                              Overhang = SupportHelper.GeometryUtils.UnionIslands(Overhang, other.Overhang);
                        }
                        catch { }
                    }
                    else if (Overhang == null && other.Overhang != null)
                    {
                        Overhang = other.Overhang;
                    }
                }

                // Transfer children from other node
                foreach (var child in other.Children.ToList())
                {
                    AddChild(child);
                }

                // Use the larger radius of the two nodes
                if (other.Radius > Radius)
                    Radius = other.Radius;
            }


            /// <summary>
            /// Splits this node into multiple child nodes at given positions
            /// </summary>
            public List<SupportNode> Split(List<Point2D> positions)
            {
                var result = new List<SupportNode>();
                if (positions == null || positions.Count == 0)
                    return result;

                foreach (var position in positions)
                {
                    var child = new SupportNode
                    {
                        Position = position,
                        LayerIndex = this.LayerIndex - 1,
                        PrintZ = this.PrintZ - this.Height,
                        Height = this.Height,
                        Radius = this.Radius * 0.8, // Slightly smaller radius
                        DistanceToTop = this.DistanceToTop + 1,
                        DistanceToTopMM = this.DistanceToTopMM + this.Height,
                        Type = this.Type,
                        ToBuildplate = this.ToBuildplate,
                        Valid = true,
                        Parent = this
                    };

                    AddChild(child);
                    result.Add(child);
                }

                return result;
            }
            #endregion

            #region Utility Methods

            /// <summary>
            /// Invalidates this node and marks it for potential removal
            /// </summary>
            public void Invalidate(bool recursive = true)
            {
                Valid = false;
                Status = NodeStatus.Invalid;

                if (recursive)
                {
                    foreach (var child in Children)
                        child.Invalidate(true);
                }
            }

            /// <summary>
            /// Prunes this node and its unused descendants
            /// </summary>
            public void Prune()
            {
                // Prune all children first
                foreach (var child in Children.ToList())
                    child.Prune();

                if (Parent != null)
                    Parent.RemoveChild(this);

                // Disconnect from parent and children
                ClearAllRelationships();
                Valid = false;
                Status = NodeStatus.Pruned;
            }

            /// <summary>
            /// Creates a deep copy of this node (without relationships)
            /// </summary>
            public object Clone()
            {
                var clone = new SupportNode
                {
                    Id = GetNextId(),
                    Position = this.Position,
                    Movement = this.Movement,
                    MergePosition = this.MergePosition,
                    SkinDirection = this.SkinDirection,
                    Radius = this.Radius,
                    MaxMoveDistance = this.MaxMoveDistance,
                    LayerIndex = this.LayerIndex,
                    DistanceToTop = this.DistanceToTop,
                    DistanceToTopMM = this.DistanceToTopMM,
                    PrintZ = this.PrintZ,
                    Height = this.Height,
                    Distance = this.Distance,
                    SupportRoofLayersBelow = this.SupportRoofLayersBelow,
                    ToBuildplate = this.ToBuildplate,
                    Type = this.Type,
                    OriginArea = this.OriginArea,
                    Valid = this.Valid,
                    Fading = this.Fading,
                    IsProcessed = this.IsProcessed,
                    IsCorner = this.IsCorner,
                    NeedExtraWall = this.NeedExtraWall,
                    IsSharpTail = this.IsSharpTail,
                    Status = this.Status,
                    Visited = this.Visited,
                    Weight = this.Weight,
                    Priority = this.Priority,
                    Tag = this.Tag
                };

                // Clone geometry safely
                if (this.SupportArea != null && !this.SupportArea.IsEmpty())
                    clone.SupportArea = new ExPolygon(this.SupportArea);

                if (this.Overhang != null)
                    clone.Overhang = this.Overhang.Select(p => new List<IntPoint>(p)).ToList();


                // Clone custom data if it exists
                if (this.CustomData != null && this.CustomData.Count > 0)
                    clone.CustomData = new Dictionary<string, object>(this.CustomData);
                return clone;
            }


            #endregion
        }
    }
