namespace Platforms.Handler
{
    /// <summary>
    /// The desktop platforms; the store client in use (Steam) derives from it.
    /// </summary>
    public class PcHandler : PlatformHandler
    {
    }
}
