namespace Quasaren.Common.Static
{
    /// <summary>
    /// Values of Version.SystemPlatform: the bitness of the running process.
    /// </summary>
    public static class PlatformEnum
    {
        public const int Platform32 = 32;
    }
}
