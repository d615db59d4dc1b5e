/*
 * Screen size in pixels: 1920 wide by 1080 high.
 */
namespace GalmeRo.Common.Constants
{
    public static class AgentConstants
    {
        public const int ScreenWidth = 1920;
        public const int ScreenHeight = 1080;
    }
}
