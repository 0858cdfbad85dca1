/*
 * A plain data holder for one motion-planning block: speeds, length, time, acceleration, flags and
 * an index, all publicly settable, none checked or derived from another here.
 */
namespace Cyrinia.Aura.Engine.PostProcessor.Time
{
    public class PlannerBlock
    {
        public double NominalSpeed { get; set; }//计划速度（正常速度） 
        public double EntrySpeed { get; set; }//当前速度 
        public double MaxEntrySpeed { get; set; }//最大速度 
        public double Millimeters { get; set; }//长度（单位：毫米） 
        public double BlockTime { get;  set; }
        public double Acceleration { get; set; }
        public bool NeedRecalculate { get; set; }
        public bool IsBlockEnoughLegthToNominal { get; set; }
        public bool IsStartFromHalt { get; set; }
        public bool IsBusy { get; set; }
        /// <summary>
        /// A plain int with no range check; it is zero until set.
        /// </summary>
        public int BlockIndex { get; set; }
    }
}
