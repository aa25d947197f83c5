/*
 * Looks up chest sprites by rarity: the sprite name is a fixed prefix plus the lowercased rarity
 * name. Init must supply the library first, since the base starts with none.
 */
using System;
using UnityEngine;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.HiddenObject {
	
	public class ChestsSpriteLibraryController : SpriteLibraryController {

		public ChestsSpriteLibraryController() : base(null) {}

		public void Init(SpriteLibrary library) {
			this.library = library;
		}

		public Sprite GetSprite(SceneChestConfig.ChestConfig config) {
			return GetSprite(GetSpriteName(config.Rarity));
		}
		
		public string GetSpriteName(Rarity rarity) {
			return "shared_ic_chest_" + rarity.ToString().ToLower();
		}
		
	}
}
