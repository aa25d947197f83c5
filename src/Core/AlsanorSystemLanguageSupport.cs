// The game's check whether the app offers a language (the list of SupportedLanguages).
namespace Alsanor.Adv5.Core
{
    public static class AlsanorSystemLanguageSupport
    {
        public static bool IsSupported(this AlsanorSystemLanguage language)
        {
            return SupportedLanguages.IsSupported(language);
        }
    }
}
