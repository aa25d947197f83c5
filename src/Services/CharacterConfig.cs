/*
 * Describes a character by id, display name and hex color text, with extensions that derive its
 * asset bundle path from the id and a Color from the hex text.
 */
using Newtonsoft.Json;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
	public class CharacterConfig
	{
		[JsonProperty("id")] public string Id;
		[JsonProperty("name")] public string Name;
		[JsonProperty("color")] public string ColorAsHex;
	}

	public static class CharacterConfigExtensions
	{
		public static string AssetBundleName(this CharacterConfig config)
		{
			return string.Format(AssetBundleConstants.CharacterBundlePathFormat, config.Id);
		}

		public static Color GetColor(this CharacterConfig config)
		{
			return config.ColorAsHex.ToColor();
		}
	}
}
