/*
 * Android's handler adds nothing to the mobile handler it extends.
 */
namespace Platforms.Handler
{
    public class AndroidHandler : MobileHandler
    {
    }
}
