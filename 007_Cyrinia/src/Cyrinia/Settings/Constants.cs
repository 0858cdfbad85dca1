namespace Cyrinia.Settings;

public static class Constants
{
    public static class Standards
    {
        public const int MillimeterToMicrometerMultiplicator = 1000;
    }
}
