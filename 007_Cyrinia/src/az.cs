using System;
using System.Runtime.CompilerServices;

internal class az
{
	private int[] items;

	private int count;

	public int bbm
	{
		get
		{
			return this.count;
		}
	}

	[IndexerName("bbn")]
	public int this[int index]
	{
		get
		{
			return this.items[index];
		}
	}

	public az()
	{
		this.items = new int[16];
	}

	public int Ͱ(int value)
	{
		if (this.count == this.items.Length)
		{
			int[] grown = new int[this.count * 2];
			Array.Copy(this.items, 0, grown, 0, this.count);
			this.items = grown;
		}
		this.items[this.count] = value;
		return this.count++;
	}

	public int[] ͱ()
	{
		int[] result = new int[this.count];
		Array.Copy(this.items, 0, result, 0, this.count);
		return result;
	}
}
