/*
 * Looks up sprites by name in a list held on a SpriteLibrary component, returning the first match
 * or null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Alsanor.Adv5.Services
{
	public class SpriteLibrary : MonoBehaviour
	{
		public List<Sprite> Sprites = new List<Sprite>();
	}

	public class SpriteLibraryController
	{
		protected SpriteLibrary library;

		public SpriteLibraryController() : this(null) {}

		public SpriteLibraryController(SpriteLibrary library)
		{
			this.library = library;
		}

		public virtual Sprite GetSprite(string spriteName)
		{
			// Needs library to be set, which the parameterless constructor leaves null.
			return library.Sprites.FirstOrDefault(sprite => sprite.name == spriteName);
		}
	}
}
