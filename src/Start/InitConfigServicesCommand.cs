/*
 * Feeds the game's config data into the per-area config services at startup. It first tries a fast
 * path that reads one merged config object and gives each service its section. If that throws, it
 * logs a warning and repeats the work with a fallback that asks the config service for each
 * section by string key. In both paths DialogueConfigService.Init takes no argument. Once either
 * path finishes, the A/B test groups from the config service are passed to the tracking service.
 */
using System;
using NLog;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Start
{
    public class InitConfigServicesCommand : ICommand
    {
        /// <summary>
        /// This logger is used only for the warning written when the fast path fails.
        /// </summary>
        private readonly Log Log = Log.Logger<InitConfigServicesCommand>();
        
        [Inject]
        public IConfigService ConfigService { private get; set; }

        [Inject]
        public IsoItemConfigService IsoItemConfigService { private get; set; }

        [Inject]
        public CDNConfigService CDNConfigService { private get; set; }

        [Inject]
        public ConstantsConfigService ConstantsConfigService { private get; set; }

        [Inject]
        public ObstacleRewardConfigService ObstacleRewardConfigService { private get; set; }

        [Inject]
        public MaterialConfigService MaterialConfigService { private get; set; }

        [Inject]
        public CharacterConfigService CharacterConfigService { private get; set; }

        [Inject]
        public RegionConfigService RegionConfigService { private get; set; }

        [Inject]
        public ChapterConfigService ChapterConfigService { private get; set; }

        [Inject]
        public SceneConfigService SceneConfigService { private get; set; }

        [Inject]
        public SceneDifficultyConfigService SceneDifficultyConfigService { private get; set; }

        [Inject]
        public SceneScoringConfigService SceneScoringConfigService { private get; set; }

        [Inject]
        public SceneChestConfigService SceneChestConfigService { private get; set; }

        [Inject]
        public SeasonalConfigService SeasonalConfigService { private get; set; }

        [Inject]
        public StarBoxConfigService StarBoxConfigService { private get; set; }

        [Inject]
        public DialogueConfigService DialogueConfigService { private get; set; }

        [Inject]
        public StoreProductConfigService StoreProductConfigService { private get; set; }

        [Inject]
        public EnergyOfferConfigService EnergyOfferConfigService { private get; set; }

        [Inject]
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        [Inject]
        public SalesConfigService SalesConfigService { private get; set; }

        [Inject]
        public PhotoConfigService PhotoConfigService { private get; set; }

        [Inject]
        public ConfigVersionService ConfigVersionService { private get; set; }

        [Inject]
        public LandmarkMigrationConfigService LandmarkMigrationConfigService { private get; set; }

        [Inject]
        public SegmentationConfigService SegmentationConfigService { private get; set; }

        [Inject]
        public VideoAdsConfigService VideoAdsConfigService { private get; set; }

        [Inject]
        public FeatureSwitchCRCConfigService FeatureSwitchCRCConfigService { private get; set; }
        
        [Inject]
        public ITrackingService TrackingService { private get; set; }

        public void Execute()
        {
            ErrorAnalyticsService.AddBreadcrumb("init configs");
            // Any exception leads to the fallback, whether it comes from reading the merged config
            // or from a service's own Init. Services that the fast path had already initialised
            // are initialised a second time there.
            try
            {
                InitFast();
            }
            catch (Exception e)
            {
                Log.Warn("error when deserialising configs with exception {0} : {1}", e.Message, e.StackTrace);
                // Exceptions thrown inside the fallback are not caught here. They leave Execute
                // before the A/B groups reach the tracking service.
                InitWithExtraDeserialisation();
            }
            TrackingService.SetAbTestGroups(ConfigService.ABTestGroups());
        }

        /// <summary>
        /// Reads the merged config once and passes each service its typed section. Both methods
        /// call the services in the same alphabetical order, so a service added to one list should
        /// be added to the other.
        /// </summary>
        private void InitFast()
        {
            var mergedConfig = ConfigService.GetConfig();

            CDNConfigService.Init(mergedConfig.CDN);
            ChapterConfigService.Init(mergedConfig.Chapters);
            CharacterConfigService.Init(mergedConfig.Characters);
            ConfigVersionService.Init(mergedConfig.ConfigVersion);
            ConstantsConfigService.Init(mergedConfig.Constants);
            // This is the only service here that receives no config section.
            DialogueConfigService.Init();
            EnergyOfferConfigService.Init(mergedConfig.EnergyOffers);
            FeatureSwitchCRCConfigService.Init(mergedConfig.FeatureSwitchCRC);
            IsoItemConfigService.Init(mergedConfig.IsoItems);
            LandmarkMigrationConfigService.Init(mergedConfig.LandmarkMigrations);
            MaterialConfigService.Init(mergedConfig.Materials);
            ObstacleRewardConfigService.Init(mergedConfig.ObstacleRewards);
            PhotoConfigService.Init(mergedConfig.Photos);
            RegionConfigService.Init(mergedConfig.Regions);
            // Sales takes two sections: the sale list and the active sale. The fallback reads them
            // from the keys "sales" and "zzz_8ball_sales".
            SalesConfigService.Init(mergedConfig.Sales, mergedConfig.ActiveSale);
            SceneChestConfigService.Init(mergedConfig.SceneChest);
            SceneConfigService.Init(mergedConfig.Scenes);
            SceneDifficultyConfigService.Init(mergedConfig.SceneDifficulties);
            SceneScoringConfigService.Init(mergedConfig.SceneScoring);
            SeasonalConfigService.Init(mergedConfig.Seasonals);
            SegmentationConfigService.Init(mergedConfig.Segmentation);
            StarBoxConfigService.Init(mergedConfig.StarBox);
            StoreProductConfigService.Init(mergedConfig.StoreProducts);
            VideoAdsConfigService.Init(mergedConfig.VideoAds);
        }

        /// <summary>
        /// Fallback that fetches every section separately by key instead of reading the merged
        /// object. Some keys differ from their service names: "config_version",
        /// "technical_download_crc", "photobook", "zzz_8ball_segment" and "star_boxes". Keep them
        /// aligned when renaming services.
        /// </summary>
        private void InitWithExtraDeserialisation()
        {
            CDNConfigService.Init(ConfigService.GetConfig("cdn"));
            ChapterConfigService.Init(ConfigService.GetConfig("chapters"));
            CharacterConfigService.Init(ConfigService.GetConfig("characters"));
            ConfigVersionService.Init(ConfigService.GetConfig("config_version"));
            ConstantsConfigService.Init(ConfigService.GetConfig("constants"));
            DialogueConfigService.Init();
            EnergyOfferConfigService.Init(ConfigService.GetConfig("energy_offers"));
            // The switch initialised here is the one InitAssetBundleServiceCommand checks before
            // turning on CRC downloads.
            FeatureSwitchCRCConfigService.Init(ConfigService.GetConfig("technical_download_crc"));
            IsoItemConfigService.Init(ConfigService.GetConfig("iso_items"));
            LandmarkMigrationConfigService.Init(ConfigService.GetConfig("landmark_migration"));
            MaterialConfigService.Init(ConfigService.GetConfig("materials"));
            ObstacleRewardConfigService.Init(ConfigService.GetConfig("obstacle_rewards"));
            PhotoConfigService.Init(ConfigService.GetConfig("photobook"));
            RegionConfigService.Init(ConfigService.GetConfig("regions"));
            SalesConfigService.Init(ConfigService.GetConfig("sales"), ConfigService.GetConfig("zzz_8ball_sales"));
            SceneChestConfigService.Init(ConfigService.GetConfig("scene_chests"));
            SceneConfigService.Init(ConfigService.GetConfig("scenes"));
            SceneDifficultyConfigService.Init(ConfigService.GetConfig("scene_difficulty"));
            SceneScoringConfigService.Init(ConfigService.GetConfig("scene_scoring"));
            SeasonalConfigService.Init(ConfigService.GetConfig("seasonals"));
            SegmentationConfigService.Init(ConfigService.GetConfig("zzz_8ball_segment"));
            StarBoxConfigService.Init(ConfigService.GetConfig("star_boxes"));
            StoreProductConfigService.Init(ConfigService.GetConfig("store_products"));
            VideoAdsConfigService.Init(ConfigService.GetConfig("video_ads"));
        }
    }
}
