/*
 * Holds one hidden-object round's state: items queued for play, the ones on show, progress
 * counters, perfect-bonus flags and highscore data. Start resets everything and must come before
 * AddItems, which loads the item list; items then move from the queue to ActiveItems through
 * DequeueNextItem and leave on Collect. Highscore ranking reads the list given to
 * SetHighScoreList.
 */
using Alsanor.Adv5.Core;
using System.Collections.Generic;
using Alsanor.Adv5.Services;
using System.Linq;

namespace Alsanor.Adv5.HiddenObject {
	public class HiddenObjectSession {
		public Dictionary<SceneItem, ChestAndReward> ItemsWithChests;
		private Queue<SceneItem> items;
		private int itemsToFind;
		
		public SceneState Scene { get; private set; }
		public List<ISocialUser> HighScoreList { get; private set; }
		public IEnumerable<SceneItem> AllItems { get; private set; }
		public List<SceneItem> ActiveItems { get; private set; }
		public string CurrentClueName { get; private set; }
		public bool HasFoundClue { get; private set; }
		public bool FinishedScene { get; private set; }
		public bool PerfectStreak { get; set; }
		public bool NoHints { get; set; }
		public bool NoMissedTouch { get; set; }
		public bool HasUnlockedStar { get; set; }
		public long PreviousHighscore { get; set; }
		public bool EarnsPerfectBonus { get { return PerfectStreak && NoHints && NoMissedTouch; } }
		/// <summary>
		/// Counts collected items, since itemsToFind only drops in Collect.
		/// </summary>
		public int ItemsFound { get { return AllItems.Count() - itemsToFind; } }

		public void Start(SceneState scene) {
			Scene = scene;
			HasFoundClue = false;
			PerfectStreak = true;
			NoHints = true;
			NoMissedTouch = true;
			ItemsWithChests = new Dictionary<SceneItem, ChestAndReward>();
			AllItems = new List<SceneItem>();
			items = new Queue<SceneItem>();
			itemsToFind = 0;
			ActiveItems = new List<SceneItem>();
			CurrentClueName = string.Empty;
			FinishedScene = false;
			PreviousHighscore = Scene.Highscore;
		}

		public void SetHighScoreList(List<ISocialUser> highScoreList) {
			HighScoreList = highScoreList;
		}
		
		public void AddItems(List<SceneItem> items) {
			AllItems = new List<SceneItem>(items);
			this.items = new Queue<SceneItem>(items);
			itemsToFind = items.Count;

			// Name of the first clue item, or null when the list has none.
			CurrentClueName = items
				.Where(item => item is HiddenObjectClueItem)
				.Select(clue => clue.name)
				.FirstOrDefault();
		}
		
		public void Collect(SceneItem item) {
			ActiveItems.Remove(item);
			itemsToFind--;
			
			if(item.IsClue()) {
				HasFoundClue = true;
			}
		}

		/// <summary>
		/// Throws on an empty queue; check HasNextItem first.
		/// </summary>
		public SceneItem DequeueNextItem() {
			var nextItem = items.Dequeue();
			ActiveItems.Add(nextItem);
			return nextItem;
		}
		
		public bool HasNextItem() {
			return items.Count > 0;
		}

		public bool FoundAllItems() {
			return itemsToFind == 0;
		}

		public void FinishScene() {
			FinishedScene = true;
		}
		
		public bool HasNewHighscore() {
			// A first clear, with no earlier highscore, never counts as a new one.
			return PreviousHighscore > 0 && Scene.Highscore > PreviousHighscore;
		}

		public bool RankedFirst() {
			int newHighScoreRank = GetNewHighScoreRank();
			int prevHighScoreRank = GetPreviousHighScoreRank();
			// True only when the new score takes the top slot and ranked lower before.
			return newHighScoreRank < prevHighScoreRank && newHighScoreRank == 0;
		}

		public int GetNewHighScoreRank() {
			return GetHighscoreRanking(Scene.Config.ChapterId, Scene.Config.GetSceneNumber(), Scene.Highscore);
		}

		public int GetPreviousHighScoreRank() {
			// With no earlier score both ranks use the current one, so RankedFirst stays false on
			// a first clear.
			return GetHighscoreRanking(Scene.Config.ChapterId, Scene.Config.GetSceneNumber(), PreviousHighscore != 0 ? PreviousHighscore : Scene.Highscore);
		}

		private int GetHighscoreRanking(string chapterId, int sceneNumber, long highScore) {
			// Rank is the index of the first entry scoring strictly lower: for listed scores 900,
			// 700, 500 and a score of 800 it is 1; ties rank behind.
			int rank = 0;
			for (; rank < HighScoreList.Count; rank++) {
				if (HighScoreList[rank].GetHighScore(chapterId, sceneNumber) < highScore) {
					break;
				}
			}
			return rank;
		}
	}
}
