/*
 * Maps the root configuration JSON onto one object and exposes each section through a property.
 * Most sections arrive as JSON arrays whose first element carries the data, sometimes wrapped in a
 * small holder class, and the getters read element zero. An empty array therefore throws
 * IndexOutOfRangeException, and a missing key leaves the field null so the getter throws
 * NullReferenceException. The private fields are still filled because Json.NET reads members
 * marked with JsonProperty whatever their visibility. The default game state is kept as raw JSON
 * and becomes a GameState only on request.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Globalization;

namespace Alsanor.Adv5.Services
{
	public class Config
	{
		/// <summary>
		/// CDN, config version, constants, seasonals, store products and the download CRC switch
		/// are read directly, not from arrays.
		/// </summary>
		[JsonProperty("cdn")]
		public CDNConfig CDN;

		[JsonProperty("chapters")]
		ChapterConfigData[] chapters;
		public List<ChapterConfig> Chapters
		{
			get { return chapters[0].Chapters; }
		}

		[JsonProperty("characters")]
		CharactersConfigData[] characters;
		public List<CharacterConfig> Characters
		{
			get { return characters[0].Characters; }
		}

		[JsonProperty("config_version")]
		public ConfigVersion ConfigVersion;

		[JsonProperty("constants")]
		public ConstantsConfig Constants;

		[JsonProperty("energy_offers")]
		EnergyOfferConfigData[] energyOffers;
		public List<EnergyOfferConfig> EnergyOffers
		{
			get { return energyOffers[0].EnergyOffers; }
		}

		[JsonProperty("iso_items")]
		IsoItemConfigData[] isoItems;

		public List<IsoItemConfig> IsoItems
		{
			get { return isoItems[0].IsoItems; }
		}

		[JsonProperty("landmark_migration")]
		LandmarkMigrationConfigData[] landmarkMigrations;
		public List<LandmarkMigrationConfig> LandmarkMigrations
		{
			get { return landmarkMigrations[0].Migrations; }
		}

		/// <summary>
		/// Materials, sales, scene chests, scene scoring, star boxes and segmentation use the
		/// config type itself as the array element, with no holder class.
		/// </summary>
		[JsonProperty("materials")]
		MaterialsConfig[] materials;
		public MaterialsConfig Materials
		{
			get { return materials[0]; }
		}

		[JsonProperty("obstacle_rewards")]
		ObstacleRewardConfigData[] obstacleRewards;
		public List<ObstacleRewardConfig> ObstacleRewards
		{
			get { return obstacleRewards[0].Rewards; }
		}

		[JsonProperty("photobook")]
		PhotoConfigData[] photos;
		public List<PhotoConfig> Photos
		{
			get { return photos[0].Photos; }
		}

		[JsonProperty("regions")]
		RegionConfigData[] regions;
		public List<RegionConfig> Regions
		{
			get { return regions[0].Regions; }
		}

		[JsonProperty("sales")]
		SalesConfig[] sales;
		public SalesConfig Sales
		{
			get { return sales[0]; }
		}

		[JsonProperty("scene_chests")]
		SceneChestConfig[] sceneChest;
		public SceneChestConfig SceneChest
		{
			get { return sceneChest[0]; }
		}

		[JsonProperty("scene_difficulty")]
		SceneDifficultyConfigData[] sceneDifficulties;
		public List<SceneDifficultyConfig> SceneDifficulties
		{
			get { return sceneDifficulties[0].Difficulties; }
		}

		[JsonProperty("scene_scoring")]
		SceneScoringConfig[] sceneScoring;
		public SceneScoringConfig SceneScoring
		{
			get { return sceneScoring[0]; }
		}

		[JsonProperty("scenes")]
		SceneConfigData[] scenes;
		public List<SceneConfig> Scenes
		{
			get { return scenes[0].Scenes; }
		}

		[JsonProperty("seasonals")]
		public List<SeasonalConfig> Seasonals;

		[JsonProperty("star_boxes")]
		StarBoxConfig[] starBox;
		public StarBoxConfig StarBox
		{
			get { return starBox[0]; }
		}

		[JsonProperty("store_products")]
		public List<StoreProductConfig> StoreProducts;

		[JsonProperty("technical_download_crc")]
		public FeatureSwitchCRCConfig FeatureSwitchCRC;

		/// <summary>
		/// The video ad list is the fallbacks entry of the first element.
		/// </summary>
		[JsonProperty("video_ads")]
		VideoAdConfigData[] videoAds;
		public List<VideoAdConfig> VideoAds
		{
			get { return videoAds[0].Fallbacks; }
		}

		[JsonProperty("zzz_8ball_segment")]
		SegmentationConfig[] segmentation;
		public SegmentationConfig Segmentation
		{
			get { return segmentation[0]; }
		}
			
		/// <summary>
		/// Here the first element wraps a single sale object rather than a list.
		/// </summary>
		[JsonProperty("zzz_8ball_sales")]
		ActiveSaleConfigData[] activeSale;
		public ActiveSaleConfig ActiveSale
		{
			get { return activeSale[0].ActiveSale; }
		}

		/// <summary>
		/// Held unparsed, so each CreateDefaultGameState call builds a new GameState from the same
		/// text.
		/// </summary>
		[JsonProperty("default_game_state")]
		JRaw defaultGameStateAsJson;

		/// <summary>
		/// Holder classes mirror the single object inside each section array; their JSON keys
		/// differ per section, for example "steps" for landmark migrations and "fallbacks" for
		/// video ads.
		/// </summary>
		class ChapterConfigData
		{
			[JsonProperty("chapters")]
			public List<ChapterConfig> Chapters;
		}

		class CharactersConfigData
		{
			[JsonProperty("characters")]
			public List<CharacterConfig> Characters;
		}

		class EnergyOfferConfigData
		{
			[JsonProperty("offers")]
			public List<EnergyOfferConfig> EnergyOffers;
		}

		class IsoItemConfigData
		{
			[JsonProperty("items")]
			public List<IsoItemConfig> IsoItems;
		}

		class LandmarkMigrationConfigData
		{
			[JsonProperty("steps")]
			public List<LandmarkMigrationConfig> Migrations;
		}

		class ObstacleRewardConfigData
		{
			[JsonProperty("rewards")]
			public List<ObstacleRewardConfig> Rewards;
		}

		class PhotoConfigData
		{
			[JsonProperty("photos")]
			public List<PhotoConfig> Photos;
		}

		class RegionConfigData
		{
			[JsonProperty("regions")]
			public List<RegionConfig> Regions;
		}

		class SceneDifficultyConfigData
		{
			[JsonProperty("difficulties")]
			public List<SceneDifficultyConfig> Difficulties;
		}

		class SceneConfigData
		{
			[JsonProperty("scenes")]
			public List<SceneConfig> Scenes;
		}

		class VideoAdConfigData
		{
			[JsonProperty("fallbacks")]
			public List<VideoAdConfig> Fallbacks;
		}

		class ActiveSaleConfigData
		{
			[JsonProperty("sale")]
			public ActiveSaleConfig ActiveSale;
		}

		public GameState CreateDefaultGameState()
		{
			// Throws if default_game_state was absent, since the field then stays null.
			return JsonConvert.DeserializeObject<GameState>(defaultGameStateAsJson.ToString(CultureInfo.InvariantCulture));
		}
	}
}
