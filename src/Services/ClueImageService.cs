/*
 * Keeps clue sprites by asset name and finds them by a scene-prefixed clue name.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
	public class ClueImageService
	{
		Dictionary<string, Sprite> clues = new Dictionary<string, Sprite>();

		public void AddClues(Sprite[] clueImages)
		{
			for (int i = 0; i < clueImages.Length; i++)
			{
				// TryAdd keeps the first sprite when names repeat.
				clues.TryAdd(clueImages[i].name, clueImages[i]);
			}
		}

		public Sprite GetClue(int scene, string name)
		{
            // Scene 3 and "key" give "03_key"; the method returns null when no sprite matches.
            string clueName = string.Format("{0:d2}_{1}", scene, name);

			if (clues.ContainsKey(clueName))
				return clues[clueName];

			return null;
		}
	}
}
