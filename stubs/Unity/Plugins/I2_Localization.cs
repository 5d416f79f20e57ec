// Stand-in for I2 Localization (I2.Loc plug-in): no translations exist, so a term comes back as itself.

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string CurrentLanguage { get; set; } = "English";

        public static string GetTermTranslation(string Term) => Term;
    }
}
