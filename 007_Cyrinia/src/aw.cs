internal sealed partial class aw
{
	internal static ba[] ays;

	internal static ba[] ayt;

	internal static bc ayu;

	internal static readonly int[] ayv = new int[]
	{
		16,
		17,
		18,
		0,
		8,
		7,
		9,
		6,
		10,
		5,
		11,
		4,
		12,
		3,
		13,
		2,
		14,
		1,
		15
	};

	internal static readonly int[] ayw = new int[]
	{
		3,
		4,
		5,
		6,
		7,
		8,
		9,
		10,
		11,
		13,
		15,
		17,
		19,
		23,
		27,
		31,
		35,
		43,
		51,
		59,
		67,
		83,
		99,
		115,
		131,
		163,
		195,
		227,
		258
	};

	internal static readonly int[] ayx = new int[]
	{
		0,
		0,
		0,
		0,
		0,
		0,
		0,
		0,
		1,
		1,
		1,
		1,
		2,
		2,
		2,
		2,
		3,
		3,
		3,
		3,
		4,
		4,
		4,
		4,
		5,
		5,
		5,
		5,
		0
	};

	internal static readonly int[] ayy = new int[]
	{
		1,
		2,
		3,
		4,
		5,
		7,
		9,
		13,
		17,
		25,
		33,
		49,
		65,
		97,
		129,
		193,
		257,
		385,
		513,
		769,
		1025,
		1537,
		2049,
		3073,
		4097,
		6145,
		8193,
		12289,
		16385,
		24577
	};

	internal static readonly int[] ayz = new int[]
	{
		0,
		0,
		0,
		0,
		1,
		1,
		2,
		2,
		3,
		3,
		4,
		4,
		5,
		5,
		6,
		6,
		7,
		7,
		8,
		8,
		9,
		9,
		10,
		10,
		11,
		11,
		12,
		12,
		13,
		13
	};

	static aw()
	{
		ays = new ba[288];
		ayt = new ba[32];
		for (int i = 0; i <= 143; i++)
		{
			ays[i].azx = 48 + i;
			ays[i].azy = 8;
		}
		for (int i = 144; i <= 255; i++)
		{
			ays[i].azx = 400 + i - 144;
			ays[i].azy = 9;
		}
		for (int i = 256; i <= 279; i++)
		{
			ays[i].azx = i - 256;
			ays[i].azy = 7;
		}
		for (int i = 280; i <= 287; i++)
		{
			ays[i].azx = 192 + i - 280;
			ays[i].azy = 8;
		}
		for (int i = 0; i <= 31; i++)
		{
			ayt[i].azx = i;
			ayt[i].azy = 5;
		}
		ayu = aze(ays, ayt);
	}

	public aw()
	{
	}

	private sealed class State
	{
		public State()
		{
		}
	}

	private struct TableEntry
	{
		internal ba Code;

		internal ushort Symbol;
	}
}
