internal sealed class bc
{
	internal bb bad;

	internal bb bae;

	public bc()
	{
	}
}
