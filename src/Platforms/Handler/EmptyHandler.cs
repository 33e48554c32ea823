namespace Platforms.Handler
{
    /// <summary>
    /// An unknown or unsupported platform: only the base behaviour.
    /// </summary>
    public class EmptyHandler : PlatformHandler
    {
    }
}
