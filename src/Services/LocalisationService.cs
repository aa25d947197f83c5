/*
 * Turns text keys and prices into display strings. LocalisationExtensions formats prices with a
 * per-currency NumberFormatInfo built once when the type loads. LocalisationService picks the
 * language and holds four LocaleCollections: game texts filled from JSON by Init and
 * AddGameLocales, plus scene, dialogue and journal texts swapped wholesale by the Replace methods.
 * Lookups return a "<<key>>" placeholder when a text is missing. Most helper methods just build a
 * key from an id and pass it to GetText.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NLog;
using Alsanor.Adv5;
using Alsanor.Adv5.Core;
using Alsanor.Foundation.Json;
using Log = NLog.Log;

namespace Alsanor.Adv5.Services
{
	public static class LocalisationExtensions
	{
		private const string NonBreakingSpace = "\u00A0";
		/// <summary>
		/// Maps ISO currency codes to formats; filled only in the static constructor and only read
		/// afterwards.
		/// </summary>
		private static readonly Dictionary<string, NumberFormatInfo> NumberFormatForCurrency;

		static LocalisationExtensions()
		{
			NumberFormatForCurrency = new Dictionary<string, NumberFormatInfo>();
			NumberFormatForCurrency["USD"] = CreateNumberFormat("en-US");
			NumberFormatForCurrency["EUR"] = CreateNumberFormat("de-DE");
			NumberFormatForCurrency["GBP"] = CreateNumberFormat("en-GB");
			NumberFormatForCurrency["CAD"] = CreateNumberFormat("en-CA");
			NumberFormatForCurrency["SEK"] = CreateNumberFormat("sv-SE");
			NumberFormatForCurrency["DKK"] = CreateNumberFormat("da-DK");
			NumberFormatForCurrency["NOK"] = CreateNumberFormat("no");
			NumberFormatForCurrency["CHF"] = CreateNumberFormat("de-CH");
			NumberFormatForCurrency["AUD"] = CreateNumberFormat("en-AU");
			NumberFormatForCurrency["NZD"] = CreateNumberFormat("en-NZ");
			NumberFormatForCurrency["JPY"] = CreateNumberFormat("ja-JP");
			NumberFormatForCurrency["HKD"] = CreateNumberFormat("zh-HK");
			NumberFormatForCurrency["SGD"] = CreateNumberFormat("zh-SG");
			NumberFormatForCurrency["TWD"] = CreateNumberFormat("zh-TW");
			NumberFormatForCurrency["INR"] = CreateNumberFormat("hi-IN");
			NumberFormatForCurrency["ILS"] = CreateNumberFormat("he-IL");
			NumberFormatForCurrency["RUB"] = CreateNumberFormat("ru-RU");
			NumberFormatForCurrency["SAR"] = CreateNumberFormat("ar-SA");
			NumberFormatForCurrency["ZAR"] = CreateNumberFormat("en-ZA");
			NumberFormatForCurrency["ZAR"] = CreateNumberFormat("af-ZA");
			NumberFormatForCurrency["TRY"] = CreateNumberFormat("tr-TR");
			NumberFormatForCurrency["AED"] = CreateNumberFormat("ar-AE");
		}

		/// <summary>
		/// "C2" formats as currency with two decimals, using the format's symbol and pattern;
		/// non-breaking spaces in the result become plain spaces.
		/// </summary>
		public static string GetLocalisedPrice(this float price, string currencyCode)
		{
			var numberFormat = GetNumberFormatForCurrency(currencyCode);
			var localizedString = price.ToString("C2", numberFormat);
			var currencyString = localizedString.Replace(NonBreakingSpace, " ");

			return currencyString;
		}

		/// <summary>
		/// Decimal twin of the float overload, with the same formatting.
		/// </summary>
		public static string GetLocalisedPrice(this decimal price, string currencyCode)
		{
			var numberFormat = GetNumberFormatForCurrency(currencyCode);
			var localizedString = price.ToString("C2", numberFormat);
			var currencyString = localizedString.Replace(NonBreakingSpace, " ");

			return currencyString;
		}

		private static NumberFormatInfo GetNumberFormatForCurrency(string currencyCode)
		{
			NumberFormatInfo num;
			// Unknown codes log a warning and fall back to a copy of the current culture's format.
			// The symbol shown is then that culture's, not the requested currency's.
			if (NumberFormatForCurrency.TryGetValue(currencyCode, out num))
			{
				return num;
			}

			Log logger = Log.Logger<LocalisationService>();
			logger.Warn("missing NumberFormatInfo for currency {0} ", currencyCode);
			return (NumberFormatInfo) CultureInfo.CurrentCulture.NumberFormat.Clone();
		}

		private static NumberFormatInfo CreateNumberFormat(string cultureName)
		{
			// Cloned so the overrides below change only this copy, not the culture's own format
			// data.
			NumberFormatInfo clonedNumberFormat = (NumberFormatInfo) CultureInfo.CreateSpecificCulture(cultureName).NumberFormat.Clone();
			if (cultureName == "de-CH")
			{
				clonedNumberFormat.CurrencyGroupSeparator = " ";
			}

			if (cultureName == "ru-RU")
			{
				// For this and the following cultures, the symbol is replaced by the ISO currency
				// code string.
				clonedNumberFormat.CurrencySymbol = "RUB";
			}

			if (cultureName == "he-IL")
			{
				clonedNumberFormat.CurrencySymbol = "ILS";
			}

			if (cultureName == "tr-TR")
			{
				clonedNumberFormat.CurrencySymbol = "TRY";
			}

			if (cultureName == "ar-SA")
			{
				clonedNumberFormat.CurrencySymbol = "SAR";
			}

			if (cultureName == "ar-SA")
			{
				clonedNumberFormat.CurrencySymbol = "SAR";
			}

			if (cultureName == "ar-AE")
			{
				clonedNumberFormat.CurrencySymbol = "AED";
			}

			if (cultureName == "hi-IN")
			{
				clonedNumberFormat.CurrencySymbol = "INR";
			}

			if (cultureName == "ja-JP")
			{
				clonedNumberFormat.CurrencySymbol = "JPY";
			}

			if (cultureName == "af-ZA")
			{
				// In .NET, positive pattern 0 places the symbol directly before the number with no
				// space.
				clonedNumberFormat.CurrencySymbol = "R";
				clonedNumberFormat.CurrencyPositivePattern = 0;
			}

			return clonedNumberFormat;
		}
	}

	public class LocalisationService
	{
		private readonly Log Log = Log.Logger<LocalisationService>();

		/// <summary>
		/// Created at construction with English; InitLanguage later sets its language. The scene,
		/// dialogue and journal collections stay null until their Replace method runs.
		/// </summary>
		private readonly LocaleCollection gameLocales = new LocaleCollection();
		private LocaleCollection sceneLocales;
		private LocaleCollection dialogueLocales;
		private LocaleCollection journalLocales;

		[Inject]
		public SettingsStateService SettingsStateService {private get; set; }

		[Inject]
		public VersionService VersionService { private get; set; }

		public string CurrentBundleLocale => CurrentLanguage.ToCrowdInCode();
		public AlsanorSystemLanguage CurrentLanguage { get; private set; }

		/// <summary>
		/// Must run before the Replace methods, which copy CurrentLanguage into each new
		/// collection; collections made earlier keep the old value.
		/// </summary>
		public void InitLanguage()
		{
			CurrentLanguage = DetermineLanguage(SettingsStateService.GetUserLanguageIsoCode());
			gameLocales.SetLanguage(CurrentLanguage);
			Log.Info("set language to {0}", CurrentLanguage);
		}

		public void Init(JSONNode gameLocalesJson, JSONNode photobookLocalesJson = null)
		{
			AddGameLocales(gameLocalesJson);
			// photobookLocalesJson may be null, which AddGameLocales skips.
			AddGameLocales(photobookLocalesJson);
		}

		public void AddGameLocales(JSONNode localesJson)
		{
			if (localesJson != null)
			{
				foreach (var dictionary in localesJson.AsDictionary())
				{
					gameLocales.Add(dictionary.Key, dictionary.Value.AsString());
				}
			}
		}

		public void ReplaceSceneLocales(JSONNode json)
		{
			// Discards the previous scene texts entirely; nothing is merged.
			sceneLocales = new LocaleCollection(JsonToDictionary(json), CurrentLanguage);
		}

		public void ReplaceDialoguesLocales(JSONNode json)
		{
			dialogueLocales = new LocaleCollection(JsonToDictionary(json), CurrentLanguage);
		}

		public void ReplaceJournalLocales(JSONNode json)
		{
			journalLocales = new LocaleCollection(JsonToDictionary(json), CurrentLanguage);
		}

		public string GetText(string key)
		{
			if (gameLocales.ContainsKey(key))
			{
				return gameLocales[key];
			}

			// Missing keys come back as "<<key>>" rather than throwing.
			return string.Format("<<{0}>>", key);
		}

		public string GetText(string key, params object[] args)
		{
			// args must be name/value pairs; an odd count logs a warning and yields the
			// placeholder without looking up the text.
			if (args.Length % 2 != 0)
			{
				Log.Warn("Not enough arguments for text key [{0}]", key);
				return string.Format("<<{0}>>", key);
			}

			var text = GetText(key);
			// Each pair replaces every "[[name]]" in the text with the value's ToString. Example:
			// text "in [[n]] days" with args ("n", 3) gives "in 3 days". A name that does not
			// occur leaves the text unchanged.
			for (var i = 0; i < args.Length - 1; i += 2)
			{
				var findString = args[i].ToString();
				var replaceString = args[i + 1].ToString();
				var format = string.Format("[[{0}]]", findString);
				text = text.Replace(format, replaceString);
			}

			return text;
		}

		/// <summary>
		/// Like GetText, but returns the caller's fallback instead of a placeholder.
		/// </summary>
		public string TryGetText(string key, string fallback)
		{
			if (gameLocales.ContainsKey(key))
			{
				return gameLocales[key];
			}

			return fallback;
		}

		public string GetTextWithEmoji(string key)
		{
			// Without emoji support, a "<key>.no_emoji" variant is used when present, e.g.
			// "promo.title" becomes "promo.title.no_emoji". Otherwise the normal text is used.
			if (!VersionService.HasEmojiSupport())
			{
				var keyNoEmoji = string.Format("{0}.no_emoji", key);
				if (gameLocales.ContainsKey(keyNoEmoji))
				{
					return GetText(keyNoEmoji);
				}
			}

			return GetText(key);
		}

		public string GetTextWithEmoji(string key, params object[] args)
		{
			if (!VersionService.HasEmojiSupport())
			{
				var keyNoEmoji = string.Format("{0}.no_emoji", key);
				if (gameLocales.ContainsKey(keyNoEmoji))
				{
					return GetText(keyNoEmoji, args);
				}
			}

			return GetText(key, args);
		}

		public string GetIsoItemName(string itemId)
		{
			var text = string.Format("iso.item.{0}", itemId);
			return GetText(text);
		}

		public string GetMaterialName(string materialId)
		{
			var text = string.Format("material.{0}", materialId);
			return GetText(text);
		}

		public string GetCurrencyName(CurrencyType currency)
		{
			// The enum member name is lowercased, so the key is "currency." plus that lowercased
			// name.
			var key = string.Format("currency.{0}", currency.ToString().ToLower());
			return GetText(key);
		}

		public string GetRewardName(RewardType reward)
		{
			var key = string.Format("reward.{0}", reward.ToString().ToLower());
			return GetText(key);
		}

		public string GetCharacterName(string characterId)
		{
			var text = string.Format("character.name.{0}", characterId);
			return GetText(text);
		}

		public string GetFullCharacterName(string characterId)
		{
			var text = string.Format("character.fullname.{0}", characterId);
			return GetText(text);
		}

		public string GetHOItemName(string item)
		{
			var translationKey = string.Format("item.{0}", item);
			// Scene texts live in sceneLocales, not gameLocales. An empty stored value is treated
			// like a missing one and gives the placeholder.
			if (sceneLocales.ContainsKey(translationKey) && !String.IsNullOrEmpty(sceneLocales[translationKey]))
			{
				return sceneLocales[translationKey];
			}

			return string.Format("<<{0}>>", translationKey);
		}

		public string GetAdventureText(string key)
		{
			if (sceneLocales.ContainsKey(key) && !String.IsNullOrEmpty(sceneLocales[key]))
			{
				return sceneLocales[key];
			}

			return string.Format("<<{0}>>", key);
		}

		public string GetSceneName(string sceneId)
		{
			var text = string.Format("scene.{0}", sceneId);
			return GetText(text);
		}

		public bool ContainsChapterName(int chapterNumber)
		{
			// Pads the number to three digits: 7 gives "chapter.007", 123 gives "chapter.123".
			var text = string.Format("chapter.{0:000}", chapterNumber);
			return gameLocales.ContainsKey(text);
		}

		public string GetChapterName(int chapterNumber)
		{
			var text = string.Format("chapter.{0:000}", chapterNumber);
			return GetText(text);
		}

		public string GetPhotobookTitle(string photoId)
		{
			return GetText(string.Format("photobook.{0}.title", photoId));
		}

		public string GetPhotobookDescription(string photoId)
		{
			return GetText(string.Format("photobook.{0}.text", photoId));
		}

		public string GetDialogueLine(string key)
		{
			// Before ReplaceDialoguesLocales has run, every line returns the placeholder.
			if (dialogueLocales != null)
			{
				if (dialogueLocales.ContainsKey(key) && !dialogueLocales[key].IsNullOrEmpty())
				{
					return dialogueLocales[key];
				}
			}

			return string.Format("<<{0}>>", key);
		}

		public string GetJournalText(string key)
		{
			if (journalLocales.ContainsKey(key) && !string.IsNullOrEmpty(journalLocales[key]))
			{
				return journalLocales[key];
			}

			return string.Format("<<{0}>>", key);
		}

		public string GetLocalizedTimeSpan(TimeSpan timeSpan)
		{
			// Each component, not the total, picks a singular word when it is 0 or 1 and a plural
			// otherwise: 2 days 1 hour uses "countdown.days" and "countdown.hour".
			var days = timeSpan.Days <= 1 ? GetText("countdown.day") : GetText("countdown.days");
			var hours = timeSpan.Hours <= 1 ? GetText("countdown.hour") : GetText("countdown.hours");
			var minutes = timeSpan.Minutes <= 1 ? GetText("countdown.minute") : GetText("countdown.minutes");
			var seconds = timeSpan.Seconds <= 1 ? GetText("countdown.second") : GetText("countdown.seconds");

			return timeSpan.ToLocalizedFormattedString(days, hours, minutes, seconds);
		}

		public string GetShortLocalizedTimeSpan(TimeSpan timeSpan)
		{
			// The short form uses one unit word per component, with no singular or plural choice.
			return timeSpan.ToLocalizedFormattedString(GetText("time_unit_day"),
				GetText("time_unit_hour"), GetText("time_unit_minute"), GetText("time_unit_second"));
		}

		public string GetLocalisedDate(DateTime dateTime)
		{
			// Supplies day, month and year as [[day]], [[month]] and [[year]] replacements for the
			// date format text. Numbers are inserted without zero padding, so day 5 becomes "5".
			return GetText("general.date_format", "day", dateTime.Day, "month", dateTime.Month, "year", dateTime.Year);
		}

		/// <summary>
		/// Order: the user's saved language if set and supported, then the application language if
		/// supported, then English.
		/// </summary>
		private AlsanorSystemLanguage DetermineLanguage(string userSelectedLanguageIsoCode)
		{
			if (!userSelectedLanguageIsoCode.IsNullOrEmpty())
			{
				var userPreferedLanguage = userSelectedLanguageIsoCode.FromIsoCode();
				if (userPreferedLanguage.IsSupported())
				{
					return userPreferedLanguage;
				}
			}

			var applicationLanguage = AlsanorSystemLanguageExtensions.ApplicationLanguage();
			if (applicationLanguage.IsSupported())
			{
				return applicationLanguage;
			}

			return AlsanorSystemLanguage.English;
		}

		private Dictionary<string, string> JsonToDictionary(JSONNode json)
		{
			// Builds a new dictionary from the JSON object's entries, reading each value with
			// AsString.
			return json.AsDictionary(null).ToDictionary(
				keySelector: dictionary => dictionary.Key, 
				elementSelector: dictionary => dictionary.Value.AsString());
		}
	}
}
