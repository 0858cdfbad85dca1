using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed partial class at
{
	public at()
	{
	}

	private sealed class StringTable
	{
		private static readonly at.NameResolver resolveName = new at.NameResolver(at.ayl);

		public static readonly at.StringTable Instance = new at.StringTable();

		private Dictionary<int, string> strings;

		private StringTable()
		{
			Stream stream = bi.bbk(Assembly.GetExecutingAssembly().GetManifestResourceStream(resolveName(0)));
			long length = stream.Length;
			BinaryReader binaryReader = new BinaryReader(stream);
			this.strings = new Dictionary<int, string>();
			while (stream.Position < length)
			{
				this.strings.Add(((int)stream.Position + 85) ^ 4421, binaryReader.ReadString());
			}
		}
	}

	private delegate string NameResolver(int p0);
}
