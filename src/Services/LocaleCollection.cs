/*
 * Holds one language's key-to-text table. In the CI environment, the TextKeys language echoes keys
 * back instead of translating them.
 */
using System.Collections.Generic;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
	public class LocaleCollection
	{
		private AlsanorSystemLanguage language;

		public LocaleCollection() : this(AlsanorSystemLanguage.English)
		{
		}

		private Dictionary<string, string> data = new Dictionary<string, string>();

		public LocaleCollection(AlsanorSystemLanguage language)
		{
			this.language = language;
		}

		/// <summary>
		/// Uses the given dictionary itself, replacing the empty one from the field initializer.
		/// </summary>
		public LocaleCollection(Dictionary<string, string> data, AlsanorSystemLanguage language) : this(language)
		{
			this.data = data;
		}

		public void Add(string key, string value)
		{
			data.AddOrReplace(key, value);
		}

		public string this[string key]
		{
			get
			{
				// Outside that mode a missing key throws KeyNotFoundException, so callers check
				// ContainsKey first.
				if (AppEnvironment.GetCurrent() == AppEnvironment.CI && language == AlsanorSystemLanguage.TextKeys)
				{
					return key;
				}

				return data[key];
			}

			set => data[key] = value;
		}

		public bool ContainsKey(string key)
		{
			// Matches the indexer: in CI with TextKeys, every key counts as present.
			if (AppEnvironment.GetCurrent() == AppEnvironment.CI && language == AlsanorSystemLanguage.TextKeys)
			{
				return true;
			}

			return data.ContainsKey(key);
		}

		public void SetLanguage(AlsanorSystemLanguage currentLanguage)
		{
			this.language = currentLanguage;
		}
	}
}
