/*
 * Data for one chapter's number and its Unix-time release; a missing release stays at
 * DateTime.MaxValue.
 */
using System;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
	public class ChapterConfig
	{
		[JsonProperty("id")] public int ChapterNumber;

		[JsonProperty("release")] 
		[JsonConverter(typeof(UnixDateTimeConverter))] 
		public DateTime ReleaseDate = DateTime.MaxValue;
	}
}
