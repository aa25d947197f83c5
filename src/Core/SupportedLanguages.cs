/*
 * Lists the languages the app offers, with English as the default. When AppEnvironment reports CI,
 * the list also includes TextKeys, whose table Iso code is "txtky". IsSupported checks membership
 * in whichever list applies to the current environment.
 */
namespace Alsanor.Adv5.Core
{
	using UnityEngine;

	/// <summary>
	/// Gives a list of supported languages.
	/// </summary>
	public static class SupportedLanguages
	{
		public const AlsanorSystemLanguage DefaultLanguage = AlsanorSystemLanguage.English;
		/// <summary>
		/// Returned by Languages outside CI. ciLanguages repeats this list and appends TextKeys, so
		/// a new language has to be added to both.
		/// </summary>
		public static readonly AlsanorSystemLanguage[] AllLanguages =
		{ 
			AlsanorSystemLanguage.English,    
			AlsanorSystemLanguage.Danish,    
			AlsanorSystemLanguage.Dutch,     
			AlsanorSystemLanguage.French,     
			AlsanorSystemLanguage.German,     
			AlsanorSystemLanguage.Italian,   
			AlsanorSystemLanguage.Norwegian,  
			AlsanorSystemLanguage.Portuguese, 
			AlsanorSystemLanguage.Spanish,  
            AlsanorSystemLanguage.Mexican,  
			AlsanorSystemLanguage.Swedish,
		};

		private static readonly AlsanorSystemLanguage[] ciLanguages =
		{
			AlsanorSystemLanguage.English,    
			AlsanorSystemLanguage.Danish,    
			AlsanorSystemLanguage.Dutch,     
			AlsanorSystemLanguage.French,     
			AlsanorSystemLanguage.German,     
			AlsanorSystemLanguage.Italian,   
			AlsanorSystemLanguage.Norwegian,  
			AlsanorSystemLanguage.Portuguese, 
			AlsanorSystemLanguage.Spanish,  
            AlsanorSystemLanguage.Mexican,  
			AlsanorSystemLanguage.Swedish,
            AlsanorSystemLanguage.TextKeys
		};

        public static AlsanorSystemLanguage[] Languages
        {
            get
            {
				// The environment is checked again on every access rather than cached.
				return AppEnvironment.GetCurrent() == AppEnvironment.CI ? ciLanguages : AllLanguages;
            }
        }
			
		/// <summary>
		/// Check if a language is supported by the app
		/// </summary>
		/// <returns><c>true</c>, if supported, <c>false</c> otherwise.</returns>
		/// <param name="language">Language.</param>
		public static bool IsSupported(AlsanorSystemLanguage language)
        {
            // Does a linear scan; for example, Mexican is supported everywhere, TextKeys only
            // under CI, and Japanese never.
            return System.Array.Exists<AlsanorSystemLanguage> (Languages, (AlsanorSystemLanguage lang) => {
                return lang == language;
            });
        }
    }
}
