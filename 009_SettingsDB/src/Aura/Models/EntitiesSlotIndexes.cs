namespace Aura.Models
{
    /// <summary>
    /// Slot indexes (SlotSettings.SlotIndex) of the session's entities, as a session JSON names them
    /// </summary>
    public class EntitiesSlotIndexes
    {
        public int Inset0Slot { get; set; }

        public int InsetPlasticSlot { get; set; }

        public int InfillSolidSlot { get; set; }

        public int InfillPlasticCellularSlot { get; set; }

        public int SupportSlot { get; set; }

        public int InterfaceSupportSlot { get; set; }

        public int BrimSlot { get; set; }

        public int SkirtSlot { get; set; }

        public int InsetFiberSlot { get; set; }

        public int InfillFiberSlot { get; set; }
    }
}
