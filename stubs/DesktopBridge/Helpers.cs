// Stand-in for DesktopBridge.Helpers: the game only constructs it, so it holds nothing.
namespace DesktopBridge
{
    public class Helpers
    {
    }
}
