/*
 * Maps each AlsanorSystemLanguage value to a row of code strings used by different consumers, and
 * converts in both directions. The static constructor of AlsanorSystemLanguageCode fills one
 * shared dictionary the first time the class is used. Every extension method then reads that
 * dictionary, either by key (language to code) or by a linear search over its values (code to
 * language). Lookups from a code back to a language fall back to English with a logged warning
 * when nothing matches. Lookups from a language to a code have no fallback. The running platform's
 * language is mapped by matching enum names.
 */
namespace Alsanor.Adv5.Core
{
	using System.Linq;
	using System.Collections.Generic;

	using NLog;

	using UnityEngine;

	/// <summary>
	/// Holds one row of codes for a language; the four optional codes fall back to either Iso or
	/// Region when left empty.
	/// </summary>
	public class AlsanorSystemLanguageCode
	{
		/// <summary>
		/// Filled only by the static constructor; a language with no entry here makes every
		/// To...Code method throw KeyNotFoundException through the dictionary indexer.
		/// </summary>
		public static readonly Dictionary<AlsanorSystemLanguage, AlsanorSystemLanguageCode> AllLanguageCodes = new Dictionary<AlsanorSystemLanguage, AlsanorSystemLanguageCode>();

	    public string Iso { get; private set; }

	    public string Region { get; private set; }

	    public string Helpshift { get; private set; }

	    public string Crowdin { get; private set; }

	    public string XCode { get; private set; }

        public string Pushy { get; private set; }

        /// <summary>
        /// An empty optional argument is replaced: Helpshift and Pushy default to iso, Crowdin and
        /// XCode to region. For example ("da", "da-DK", xcode: "da") gives Helpshift "da", Crowdin
        /// "da-DK", XCode "da" and Pushy "da".
        /// </summary>
        public AlsanorSystemLanguageCode(string iso, string region, string helpshift = "", string crowdIn = "", string xcode = "", string pushy = "")
		{
			Iso = iso;
			Region = region;
						
			Helpshift = !helpshift.IsNullOrEmpty() ? helpshift : iso;
			Crowdin = !crowdIn.IsNullOrEmpty() ? crowdIn : region;
			XCode = !xcode.IsNullOrEmpty() ? xcode : region;
			Pushy = !pushy.IsNullOrEmpty () ? pushy : iso;
		}

		/// <summary>
		/// Runs once, before the class is first used. Assigning through the indexer means a
		/// repeated key would silently overwrite the earlier row. Region is not unique: English,
		/// SerboCroatian and TextKeys all use "en-US".
		/// </summary>
		static AlsanorSystemLanguageCode()
		{
			AllLanguageCodes[AlsanorSystemLanguage.Afrikaans] = new AlsanorSystemLanguageCode("af", "af-ZA");
			AllLanguageCodes[AlsanorSystemLanguage.Arabic] = new AlsanorSystemLanguageCode("ar", "ar-SA");
			AllLanguageCodes[AlsanorSystemLanguage.Basque] = new AlsanorSystemLanguageCode("eu", "eu-ES");
			AllLanguageCodes[AlsanorSystemLanguage.Belarusian] = new AlsanorSystemLanguageCode("be", "be-BY");
			AllLanguageCodes[AlsanorSystemLanguage.Bulgarian] = new AlsanorSystemLanguageCode("bg", "bg-BG");
			AllLanguageCodes[AlsanorSystemLanguage.Catalan] = new AlsanorSystemLanguageCode("ca", "ca-ES");
			// Iso values are not all two-letter codes ("zhtw", "jp", "kr", "mx", "txtky"), and
			// FromIsoCode matches them exactly as written here.
			AllLanguageCodes[AlsanorSystemLanguage.Chinese] = new AlsanorSystemLanguageCode("zhtw", "zh-CN");
			AllLanguageCodes[AlsanorSystemLanguage.Czech] = new AlsanorSystemLanguageCode("cs", "cs-CZ");
			AllLanguageCodes[AlsanorSystemLanguage.Danish] = new AlsanorSystemLanguageCode("da", "da-DK", xcode: "da");
			AllLanguageCodes[AlsanorSystemLanguage.Dutch] = new AlsanorSystemLanguageCode("nl", "nl-NL", xcode:"nl-NL");
			AllLanguageCodes[AlsanorSystemLanguage.English] = new AlsanorSystemLanguageCode("en", "en-US", crowdIn: "en", xcode:"en");
			AllLanguageCodes[AlsanorSystemLanguage.Estonian] = new AlsanorSystemLanguageCode("et", "et-EE");
			AllLanguageCodes[AlsanorSystemLanguage.Faroese] = new AlsanorSystemLanguageCode("fo", "fo-FO");
			AllLanguageCodes[AlsanorSystemLanguage.Finnish] = new AlsanorSystemLanguageCode("fi", "fi-FI");
			AllLanguageCodes[AlsanorSystemLanguage.French] = new AlsanorSystemLanguageCode("fr", "fr-FR", xcode: "fr");
			AllLanguageCodes[AlsanorSystemLanguage.German] = new AlsanorSystemLanguageCode("de", "de-DE", xcode:"de");
			AllLanguageCodes[AlsanorSystemLanguage.Greek] = new AlsanorSystemLanguageCode("el", "el-GR");
			AllLanguageCodes[AlsanorSystemLanguage.Hebrew] = new AlsanorSystemLanguageCode("he", "he-IL");
			AllLanguageCodes[AlsanorSystemLanguage.Hungarian] = new AlsanorSystemLanguageCode("hu", "hu-HU");
			AllLanguageCodes[AlsanorSystemLanguage.Icelandic] = new AlsanorSystemLanguageCode("is", "is-IS");
			AllLanguageCodes[AlsanorSystemLanguage.Indonesian] = new AlsanorSystemLanguageCode("id", "id-ID");
			AllLanguageCodes[AlsanorSystemLanguage.Italian] = new AlsanorSystemLanguageCode("it", "it-IT", xcode: "it");
			AllLanguageCodes[AlsanorSystemLanguage.Japanese] = new AlsanorSystemLanguageCode("jp", "ja-JP");
			AllLanguageCodes[AlsanorSystemLanguage.Korean] = new AlsanorSystemLanguageCode("kr", "ko-KR");
			AllLanguageCodes[AlsanorSystemLanguage.Latvian] = new AlsanorSystemLanguageCode("lv", "lv-LV");
			AllLanguageCodes[AlsanorSystemLanguage.Lithuanian] = new AlsanorSystemLanguageCode("lt", "lt-LT");
			AllLanguageCodes[AlsanorSystemLanguage.Norwegian] = new AlsanorSystemLanguageCode("no", "no-NO", xcode: "no-NO");
			AllLanguageCodes[AlsanorSystemLanguage.Polish] = new AlsanorSystemLanguageCode("pl", "pl-PL");
			AllLanguageCodes[AlsanorSystemLanguage.Portuguese] = new AlsanorSystemLanguageCode("pt", "pt-BR", helpshift: "pt-BR", xcode: "pt-BR");
			AllLanguageCodes[AlsanorSystemLanguage.Romanian] = new AlsanorSystemLanguageCode("ro", "ro-RO");
			AllLanguageCodes[AlsanorSystemLanguage.Russian] = new AlsanorSystemLanguageCode("ru", "ru-RU");
			AllLanguageCodes[AlsanorSystemLanguage.SerboCroatian] = new AlsanorSystemLanguageCode("sr", "en-US");
			AllLanguageCodes[AlsanorSystemLanguage.Slovak] = new AlsanorSystemLanguageCode("sk", "sk-SK");
			AllLanguageCodes[AlsanorSystemLanguage.Slovenian] = new AlsanorSystemLanguageCode("sl", "sl-SI");
			AllLanguageCodes[AlsanorSystemLanguage.Spanish] = new AlsanorSystemLanguageCode("es", "es-ES", helpshift: "es-ES", xcode: "es-ES", pushy: "es-ES");
			AllLanguageCodes[AlsanorSystemLanguage.Mexican] = new AlsanorSystemLanguageCode("mx", "es-MX", pushy: "es-MX");
			AllLanguageCodes[AlsanorSystemLanguage.Swedish] = new AlsanorSystemLanguageCode("sv", "sv-SE", xcode: "sv");
			AllLanguageCodes[AlsanorSystemLanguage.Thai] = new AlsanorSystemLanguageCode("th", "th-TH");
			AllLanguageCodes[AlsanorSystemLanguage.Turkish] = new AlsanorSystemLanguageCode("tr", "tr-TR");
			AllLanguageCodes[AlsanorSystemLanguage.Ukrainian] = new AlsanorSystemLanguageCode("uk", "uk-UA");
			AllLanguageCodes[AlsanorSystemLanguage.Vietnamese] = new AlsanorSystemLanguageCode("vi", "vi-VN");
            AllLanguageCodes[AlsanorSystemLanguage.ChineseSimplified] = new AlsanorSystemLanguageCode("zhcn", "zh-CHS");
            AllLanguageCodes[AlsanorSystemLanguage.TextKeys] = new AlsanorSystemLanguageCode("txtky", "en-US");
		}
	}

	public static class AlsanorSystemLanguageExtensions
	{
		/// <summary>
		/// Scans the table for the first row whose Iso equals isoCode, with case-sensitive string
		/// equality. First throws when nothing matches, and the catch turns that into a warning and
		/// English. For example, "da" returns Danish, while "DA" or "xx" log a warning and return
		/// English.
		/// </summary>
		public static AlsanorSystemLanguage FromIsoCode(string isoCode)
		{
			try
			{
				var match =
					AlsanorSystemLanguageCode.AllLanguageCodes.First(kv => { return kv.Value.Iso == isoCode; });
				return match.Key;
			
			}
			catch
			{
				var logger = Log.Logger<Alsanor.Adv5.Services.LocalisationService> ();
				logger.Warn ("missing iso code {0}", isoCode);

				return AlsanorSystemLanguage.English;
			}
		}

		/// <summary>
		/// Works like FromIsoCode but matches Region. Because "en-US" appears in three rows, the
		/// language returned for it depends on the dictionary's enumeration order.
		/// </summary>
		public static AlsanorSystemLanguage FromFacebookRegionCode(string regionCode)
		{
			try
			{
				var match = 
					AlsanorSystemLanguageCode.AllLanguageCodes.First(kv =>  { return kv.Value.Region == regionCode; });
				return match.Key;
			}
			catch
			{
				var logger = Log.Logger<Alsanor.Adv5.Services.LocalisationService>();
				logger.Warn ("missing region code {0}", regionCode);

				return AlsanorSystemLanguage.English;
			}
		}

		/// <summary>
		/// Uses a plain indexer lookup, so unlike the From... methods there is no fallback: a
		/// language missing from the table throws.
		/// </summary>
		public static string ToIsoCode(this AlsanorSystemLanguage language)
		{
			return AlsanorSystemLanguageCode.AllLanguageCodes[language].Iso;					
		}

		public static string ToRegionCode (this AlsanorSystemLanguage language) 
		{
			return AlsanorSystemLanguageCode.AllLanguageCodes[language].Region;
		}

		public static string ToCrowdInCode (this AlsanorSystemLanguage language) 
		{
			return AlsanorSystemLanguageCode.AllLanguageCodes[language].Crowdin;
		}

		public static string ToXCodeKey (this AlsanorSystemLanguage language) 
		{
			return AlsanorSystemLanguageCode.AllLanguageCodes[language].XCode;
		}

		public static string ToHelpshiftCode (this AlsanorSystemLanguage language) {
			return AlsanorSystemLanguageCode.AllLanguageCodes[language].Helpshift;
		}

		public static string ToPushyCode (this AlsanorSystemLanguage language) {
			return AlsanorSystemLanguageCode.AllLanguageCodes[language].Pushy;
		}

		public static AlsanorSystemLanguage ApplicationLanguage()
		{
			return DetermineApplicationLanguage ();
		}

		/// <summary>
		/// Builds a localisation key from the enum name and does not use the table; for example,
		/// ChineseSimplified gives "lang.chinesesimplified".
		/// </summary>
		public static string ToTextkey (this AlsanorSystemLanguage language)
		{
			return string.Format("lang.{0}", language.ToString().ToLower());
		}

		/// <summary>
		/// Parses the name of Unity's SystemLanguage as an AlsanorSystemLanguage name. Only values
		/// spelled the same in both enums map across; for example, German gives German, and any
		/// name with no match gives English.
		/// </summary>
		private static AlsanorSystemLanguage DetermineApplicationLanguage ()
		{
			return System.Enum.TryParse(Application.systemLanguage.ToString(), out AlsanorSystemLanguage language) ? language : AlsanorSystemLanguage.English;
		}

	}

}
