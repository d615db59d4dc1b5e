/*
 * Default string length limit of 300 for views.
 */
namespace GalmeRo.Common.Constants
{
    public static class ViewConstants
    {
        public const int DefaultStringLimit = 300;
    }
}
