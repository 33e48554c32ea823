/*
 * Adds nothing of its own: all behaviour comes from MobileHandler and PlatformHandler.
 */
namespace Platforms.Handler
{
    public class IosHandler : MobileHandler
    {
    }
}
