internal sealed class bb
{
	internal bool azz;

	internal ushort baa;

	internal bb bab;

	internal bb bac;

	public bb()
	{
	}

	internal static int Ͳ(int value)
	{
		switch (value)
		{
		case 76:
			return 6;
		case 75:
			return -4;
		case 72:
			return -2;
		case 70:
			return 13;
		case 68:
			return -10;
		case 74:
			return -9;
		case 67:
			return -1;
		case 69:
			return -15;
		case 71:
			return 8;
		case 86:
			return 31;
		case 79:
			return -3;
		default:
			return -1;
		}
	}
}
