/*
 * Looks up character configs by name or by id from two dictionaries that Init fills together. A
 * null, empty or unknown key returns a newly built fallback config instead of failing, and unknown
 * keys log a warning.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Alsanor.Adv5.Core;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Services
{
	public class CharacterConfigService
	{
		readonly NLog.Log Log = NLog.Log.Logger<CharacterConfigService>();

		readonly Dictionary<string, CharacterConfig> characterNameLookup = new Dictionary<string, CharacterConfig>();
		readonly Dictionary<string, CharacterConfig> characterIdLookup = new Dictionary<string, CharacterConfig>();

		public IEnumerable<CharacterConfig> Configs
		{
			// Enumerates the name lookup, so it holds one entry per distinct name.
			get { return characterNameLookup.Values; }
		}

		[Obsolete("remove with version 1.5.0")]
		public void Init(JSONNode json)
		{
			var unwrapped = json.Unwrap();
			var characters = JsonConvert.DeserializeObject<List<CharacterConfig>>(unwrapped["characters"].ToString());
			Init(characters);
		}

		public void Init(List<CharacterConfig> characters)
		{
			// Clearing first lets Init be called again; a duplicate name or id makes Add throw
			// ArgumentException and leaves both lookups partly filled.
			characterNameLookup.Clear();
			characterIdLookup.Clear();
			foreach (var config in characters)
			{
				characterNameLookup.Add(config.Name, config);
				characterIdLookup.Add(config.Id, config);
			}
		}

		public CharacterConfig GetConfigByName(string speakerName)
		{
			if (string.IsNullOrEmpty(speakerName))
				return FallbackConfig();

			CharacterConfig config;
			if (!characterNameLookup.TryGetValue(speakerName, out config))
			{
				Log.Warn("Could not find a character config with name: {0}", speakerName);
				return FallbackConfig();
			}

			return config;
		}

		public CharacterConfig GetConfigById(string speakerId)
		{
			if (string.IsNullOrEmpty(speakerId))
				return FallbackConfig();

			CharacterConfig config;
			if (!characterIdLookup.TryGetValue(speakerId, out config))
			{
				Log.Warn("Could not find a character config with Id: {0}", speakerId);
				return FallbackConfig();
			}

			return config;
		}

		public string GetCharacterId(string characterName)
		{
			var characterConfig = GetConfigByName(characterName);
			// Unknown names yield the fallback id "temp_char".
			return characterConfig.Id;
		}

		public static CharacterConfig FallbackConfig()
		{
			// A new instance per call, so changes to one returned fallback do not reach others.
			return new CharacterConfig { Id = "temp_char", Name = "MissingConfig", ColorAsHex = "#ff00e1" };
		}
	}
}
