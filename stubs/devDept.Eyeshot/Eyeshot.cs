// Stand-in for devDept Eyeshot (a CAD system and renderer that can't be had here).
// devDept.Eyeshot: layers, blocks and their keyed collections, entity lists, traversal
// parameters, the exception, and collision detection as a plain work unit (it checks nothing).
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot
{
    /// <summary>Parameters of a walk over entities: an optional transformation applied on the way.</summary>
    public class TraversalParams
    {
        public Transformation Transformation { get; }

        public TraversalParams()
        {
        }

        public TraversalParams(Transformation transformation)
        {
            Transformation = transformation;
        }
    }

    /// <summary>A named layer with display attributes.</summary>
    public class Layer
    {
        public string Name { get; }
        public Color Color { get; set; }
        public float LineWeight { get; set; }
        public bool Visible { get; set; } = true;

        public Layer(string name, Color color)
        {
            Name = name;
            Color = color;
        }
    }

    /// <summary>Layers by name (names compare case-insensitively).</summary>
    public class LayerKeyedCollection : KeyedCollection<string, Layer>
    {
        public LayerKeyedCollection()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>A collection holding the given (default) layer.</summary>
        public LayerKeyedCollection(Layer layer)
            : this()
        {
            Add(layer);
        }

        protected override string GetKeyForItem(Layer item) => item.Name;
    }

    /// <summary>A named group of entities that block references insert.</summary>
    public class Block
    {
        public string Name { get; }
        public EntityList Entities { get; } = new EntityList();

        public Block(string name)
        {
            Name = name;
        }
    }

    /// <summary>Blocks by name.</summary>
    public class BlockKeyedCollection : KeyedCollection<string, Block>
    {
        protected override string GetKeyForItem(Block item) => item.Name;
    }

    /// <summary>A list of entities.</summary>
    public class EntityList : List<Entity>
    {
    }

    public class EyeshotException : Exception
    {
        public EyeshotException(string message)
            : base(message)
        {
        }
    }

    /// <summary>How collisions are checked; the project only uses the default.</summary>
    public enum collisionCheckType
    {
    }

    /// <summary>Collision detection between entities (one list against itself, or two lists).
    /// Plain: it keeps its inputs; running it checks nothing.</summary>
    public class CollisionDetection : WorkUnit
    {
        private readonly IList<Entity> _first;
        private readonly IList<Entity> _second;
        private readonly BlockKeyedCollection _blocks;

        public CollisionDetection(IList<Entity> list1, IList<Entity> list2, BlockKeyedCollection blocks,
            bool firstOnly = false, collisionCheckType checkMethod = default, int maxTrianglesNumForOctreeNode = 0)
        {
            _first = list1;
            _second = list2;
            _blocks = blocks;
        }

        public CollisionDetection(IList<Entity> list, BlockKeyedCollection blocks,
            bool firstOnly = false, collisionCheckType checkMethod = default, int maxTrianglesNumForOctreeNode = 0)
            : this(list, null, blocks, firstOnly, checkMethod, maxTrianglesNumForOctreeNode)
        {
        }

        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
        }
    }
}
