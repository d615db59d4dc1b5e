/*
 * Language codes for Russian, Spanish and Portuguese.
 */
namespace Master.Constants
{
    public static class Localization
    {
        public const string RU = "ru";
        public const string ES = "es";
        public const string PT = "pt";
    }
}
