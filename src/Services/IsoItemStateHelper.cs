/*
 * Builds new iso items and attaches their configs. It looks up both the item's own config and its
 * ground tile config in IsoItemConfigService by id.
 */
using Alsanor.Coroutines;
using NLog;

namespace Alsanor.Adv5.Services
{
	public class IsoItemStateHelper
	{
        private static readonly NLog.Log Log = NLog.Log.Logger<IsoItemStateHelper>();

		public static IsoItemState CreateIsoItemFromConfig (IsoItemConfig config, Core.IntVector position, IsoItemConfigService isoItemConfigService)
	    {
	        var isoItem = new IsoItemState {
	            Id = config.Id,
	            Level = 0,
	            Origin = position,
                TempPosition = position
            };

            // Id was set to config.Id, so this lookup finds the same config again and also
            // resolves its ground tile.
            AssignConfigs(isoItem, isoItemConfigService);
            return isoItem;
        }


		public static void AssignConfigs(IsoItemState isoItem, IsoItemConfigService isoItemConfigService)
		{
            var optionalIsoItemConfig = isoItemConfigService.GetConfig(isoItem.Id);
            if ( !optionalIsoItemConfig.HasValue )
            {
                Log.Warn("Couldn't find Config for Iso Item Id {0}", isoItem.Id);
                // Leaves Config and GroundTileConfig unchanged; PlayerIsoItemStateService relies
                // on a null Config to skip such items.
                return;
            }

            var isoItemConfig = optionalIsoItemConfig.Value;
            isoItem.Config = isoItemConfig;
			isoItem.GroundTileConfig = GetGroundTileConfig(isoItemConfig.GroundTileId, isoItemConfigService);
		}

		private static IsoItemConfig GetGroundTileConfig(string isoItemId, IsoItemConfigService isoItemConfigService)
		{
			var stateConfig = isoItemConfigService.GetConfig(isoItemId);
			if (stateConfig.HasValue)
			{
				return stateConfig.Value;
			}

			// A missing ground tile is replaced by a minimal Ground config, so GroundTileConfig is
			// never null once Config is set here.
			var fallbackConfig = new IsoItemConfig();
			fallbackConfig.Id = "fallback_ground_tile";
			fallbackConfig.Category = IsoItemCategory.Ground;

			return fallbackConfig;
		}
	}
}
