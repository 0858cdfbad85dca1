namespace Cyrinia.Aura.Engine.PostProcessor.Blocks {
	/// <summary>
	/// Post-Processing Block. The main working blocks which are used for post-processing of the intermediate code to the final machine-readable code
	/// </summary>
	public abstract class PPBlock
	{
		private int _codeLineStartIndex = -1;
		public int CodeLineStartIndex { get => _codeLineStartIndex; private set => _codeLineStartIndex = value; }
		private int _codeLineEndIndex = -1;
		public int CodeLineEndIndex { get => _codeLineEndIndex; private set => _codeLineEndIndex = value; }
		public virtual double GetSeconds()
		{
			return 0;
		}

		public PPBlock SetCodeLinesIndexes(int startIndex, int endIndex)
		{
			CodeLineStartIndex = startIndex;
			CodeLineEndIndex = endIndex;
			return this;
		}
	}
}
