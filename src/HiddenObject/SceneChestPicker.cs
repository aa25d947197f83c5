/*
 * Picks the reward chests for a scene from weighted drop tables supplied by
 * SceneChestConfigService. It makes up to MaxChests independent rolls. Each roll first picks a
 * rarity, and a roll that yields None adds nothing. Otherwise a chest is drawn from that rarity's
 * own table.
 */
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using UnityEngine;

namespace Alsanor.Adv5.HiddenObject {

    public class SceneChestPicker {
		
		[Inject]
		public SceneChestConfigService SceneChestConfigService { get; set; }
		private const int MaxChests = 3;
		/// <summary>
		/// Starts enabled; while disabled, Pick returns an empty list without touching the config
		/// service.
		/// </summary>
		private bool isEnabled = true;

		public void Enable() {
			isEnabled = true;
		}

		public void Disable() {
			isEnabled = false;
		}

		public List<SceneChestConfig.ChestConfig> Pick() {
			if(!isEnabled) {
				return new List<SceneChestConfig.ChestConfig>();
			}
			var chests = new List<SceneChestConfig.ChestConfig>();
			// Rolls are independent, so duplicate rarities or chests are possible. For example,
			// rolls of Rare, None, Rare give two chests.
			for(int i = 0; i < MaxChests; i++) {
				var rarity = PickRarity();
				if(rarity == Rarity.None) {
					continue;
				}

				var chest = PickChest(rarity);
				chests.Add(chest);
			}

			// The result is ordered by the Rarity comparison, so callers receive the same order
			// whatever order the rolls came in.
			chests.Sort((a, b) => a.Rarity.CompareTo(b.Rarity));
			return chests;
		}
		
		private SceneChestConfig.ChestConfig PickChest(Rarity rarity) {
			
			Dictionary<SceneChestConfig.ChestConfig, int> dropTable = SceneChestConfigService.ChestDropTable(rarity);
			// A new WeightedRandom is built for each draw from the table the service returns for
			// this rarity.
			var chestWeightedRandom = new WeightedRandom<SceneChestConfig.ChestConfig>(dropTable);
			return chestWeightedRandom.Next();
		}

		private Rarity PickRarity() {
			var rarityWeightedRandom = new WeightedRandom<Rarity>(SceneChestConfigService.RarityDropTable);
			return rarityWeightedRandom.Next();
		}
    }
}
