/*
 * Extends Eyeshot's CollisionDetection so that a collision check also carries a session, whose
 * printer settings give the build area's size. Both constructors pass their arguments to the base
 * unchanged and only store the session.
 */
using System.Collections.Generic;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.ValueGeneric;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;

namespace Aura.Managers
{
    public class MyCollisitionDetection : CollisionDetection 
    {
        /// <summary>
        /// Each read recomputes the value from the session's printer setting, so a null Session, or
        /// a setting that is not a Value&lt;double&gt;, fails at the moment of access.
        /// </summary>
        public double TableWidth => ((Value<double>) Session.Printer.AreaSizeX).Total;

        public double TableLength => ((Value<double>) Session.Printer.AreaSizeY).Total;

        public double TableHeight => ((Value<double>) Session.Printer.AreaSizeZ).Total;

        public ISessionModel Session { get;  private set; }

        /// <summary>
        /// Two-list form, forwarding both lists and the options to the base.
        /// </summary>
        public MyCollisitionDetection(IList<Entity> list1,
            IList<Entity> list2,
            BlockKeyedCollection blocksCollection,
            ISessionModel session,
            bool firstOnly = true,
            collisionCheckType checkMethod = default(collisionCheckType),
            int maxTrianglesNumForOctreeNode = 0)
            : base(list1, list2, blocksCollection, firstOnly, checkMethod, maxTrianglesNumForOctreeNode) 
        {
          
            this.Session = session;
        }
        /// <summary>
        /// Single-list form of the same constructor, also forwarding everything to the base.
        /// </summary>
        public MyCollisitionDetection(IList<Entity> list,
                                    BlockKeyedCollection blocksCollection,
            ISessionModel session,
            bool firstOnly = true,
            collisionCheckType collisionCheckMethod = default(collisionCheckType),
                                    int maxTrianglesNumForOctreeNode = 0)
            : base(list, blocksCollection, firstOnly, collisionCheckMethod, maxTrianglesNumForOctreeNode)
        {
            this.Session = session;
        }


    }
}
