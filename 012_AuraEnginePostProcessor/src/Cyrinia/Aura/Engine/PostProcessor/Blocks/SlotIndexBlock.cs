/*
 * Adds an integer slot index to a post-processing block; only subclasses can construct it, since
 * both constructors are protected.
 */
namespace Cyrinia.Aura.Engine.PostProcessor.Blocks {
	public class SlotIndexBlock : PPBlock
	{
		private int _slotIndex;
		public int SlotIndex
		{
			get => _slotIndex;
			set => _slotIndex = value;
		}
		/// <summary>
		/// This constructor leaves SlotIndex at its default of 0.
		/// </summary>
		protected SlotIndexBlock() { }
		protected SlotIndexBlock(int slotIndex)
		{
			SlotIndex = slotIndex;
		}
	}
}
