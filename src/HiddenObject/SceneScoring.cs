/*
 * Scores a hidden-object round: item points scaled by the bonus multiplier, plus time, hint and
 * accuracy bonuses, turned into coins. Start sets the clock and counters, Pause and Resume track
 * paused time to leave out, and Finish fixes the end time that net playtime and the time bonus
 * use. Too many missed taps in a short span load a waiting screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using UnityEngine;
using Alsanor.Adv5.Tutorial;

namespace Alsanor.Adv5.HiddenObject
{
	public class SceneScoring
	{
		[Inject] public IScheduler Scheduler { private get; set; }
		[Inject] public HiddenObjectSession Session { private get; set; }
		[Inject] public BonusBarViewController BonusBarViewController { private get; set; }
		[Inject] public SceneLoader SceneLoader { private get; set; }
		[Inject] public InjectionFactory InjectionFactory { private get; set; }
		public int BaseScore { get; private set; }
		public bool IsActive { get; private set; }
		public int TotalHintsUsed { get; private set; }


		const int ScoreToCoinsDivisor = 10000;

		const int MaxMissedTouches = 6;
		const float MaxDeltaFirstMissedTapInSeconds = 5;
		Queue<double> missedTouchTimeStamps = new Queue<double>();
		int totalTouchesMissed;

		DateTime startTime;
		DateTime finishTime;

		DateTime lastPauseStartTime;
		int totalPauseTime;

		SceneScoringBonusConfig config;


		public void Init(SceneScoringBonusConfig config) {
			this.config = config;
		}

		public void Start()
		{
			BaseScore = 0;
			totalTouchesMissed = 0;

			TotalHintsUsed = 0;
			totalPauseTime = 0;
			lastPauseStartTime = DateTime.MinValue;

			startTime = Scheduler.UtcNow;
			finishTime = DateTime.MinValue;
			missedTouchTimeStamps.Clear();
			IsActive = true;
		}

		public void Pause() {
			// Repeated Pause calls keep the first start time, so a pause is counted once.
			if (lastPauseStartTime == DateTime.MinValue) {
				lastPauseStartTime = Scheduler.UtcNow;
				IsActive = false;
			}
		}

		public void Resume() {
			totalPauseTime += (int)(Scheduler.UtcNow - lastPauseStartTime).TotalMilliseconds;
			lastPauseStartTime = DateTime.MinValue;
			IsActive = true;
		}

		public void Finish()
		{
			finishTime = Scheduler.UtcNow;
			IsActive = false;
		}

		public int GetTimeInMilliseconds() {
			// While paused the clock stops at the pause start.
			DateTime timeTo = IsActive ? Scheduler.UtcNow : lastPauseStartTime;
			return (int) (timeTo - startTime).TotalMilliseconds - totalPauseTime;
		}

		public int ApplyScore(SceneItem item)
		{
			// Clues score from ItemScores[0]; other items index it by difficulty.
			int difficulty = item.IsClue() ? 0 : ((HiddenObjectSceneItem) item).Difficulty;
			int baseScore = config.ItemScores[difficulty];
			// Uses the multiplier the bonus bar holds at call time; for example a 500-point item
			// at multiplier 3 scores 1500.
			int bonusScore = baseScore * BonusBarViewController.CurrentMultiplier;
			BaseScore += bonusScore;
			return bonusScore;
		}

		public void MissedTouch() {
			totalTouchesMissed++;
			AddMissedTouchTimeStamp();
			// At most one stamp older than MaxDeltaFirstMissedTapInSeconds is dropped per miss,
			// while totalTouchesMissed keeps every miss for the accuracy bonus.
			TryRemoveOldMissedTouchTimeStamp();
			// Seven stamps left in the window, one more than MaxMissedTouches, trigger the waiting
			// screen; the queue is then cleared so counting starts again.
			if (ShouldDisplayWaitingScreen())
			{
				missedTouchTimeStamps.Clear();
				DisplayWaitingScreen();
			}
		}
		void AddMissedTouchTimeStamp()
		{
			missedTouchTimeStamps.Enqueue(Scheduler.UtcTimeStamp);
		}
		void TryRemoveOldMissedTouchTimeStamp()
		{
			if (Scheduler.UtcTimeStamp - missedTouchTimeStamps.Peek() >= MaxDeltaFirstMissedTapInSeconds)
				missedTouchTimeStamps.Dequeue();
		}
		bool ShouldDisplayWaitingScreen()
		{
			return missedTouchTimeStamps.Count > MaxMissedTouches;
		}
		void DisplayWaitingScreen()
		{
			// Loads the waiting scene additively, then tries the penalty tutorial.
			Coroutines.Coroutines.ContinueWith(SceneLoader.Load<HiddenObjectWaitingController>(typeof(HiddenObjectWaitingRoot), LoadSceneMode.Additive),
				() => InjectionFactory.Create<TryShowHOPenaltyTutorialCommand>().Execute())
				.StartAndCatch();
		}

		public void IncreaseHintsUsed()
		{
			TotalHintsUsed += 1;
		}

		public int GetTotalScore()
		{
			return BaseScore + GetTimeBonus() + GetHintBonus() + GetAccuracyBonus();
		}

		public CostConfig BaseCoins()
		{
			int coins = CalculateCoins(GetTotalScore());
			return new CostConfig { CurrencyType = CurrencyType.Coins, Amount = coins };
		}
		public CostConfig PerfectBonusCoins()
		{
			int bonus = Session.EarnsPerfectBonus ? config.PerfectBonus : 0;
			return new CostConfig { CurrencyType = CurrencyType.Coins, Amount = bonus };
		}
		public CostConfig TotalCoins()
		{
			int baseCoins = CalculateCoins(GetTotalScore());
			// The perfect bonus is added only when the session kept its streak, used no hints and
			// missed no taps.
			int bonus = Session.EarnsPerfectBonus ? config.PerfectBonus : 0;
			int totalCoins = baseCoins + bonus;
			return new CostConfig { CurrencyType = CurrencyType.Coins, Amount = totalCoins };
		}

		public int GetTimeBonus()
		{
			double netPlaytime = GetNetPlaytimeInMilliseconds();
			// Example: StartScore 10000 and a penalty rate of 0.1 per millisecond give 7000 after
			// 30000 ms; the clamp keeps it between MinimumScore and StartScore.
			int timeBonus = config.TimeBonus.StartScore - (int)(config.TimeBonus.Penalty / config.TimeBonus.PenaltyInterval * netPlaytime);
			return Mathf.Clamp(timeBonus, config.TimeBonus.MinimumScore, config.TimeBonus.StartScore);
		}

		public int GetHintBonus()
		{
			// For example StartScore 5000, Penalty 500 and three hints give 3500, never below
			// MinimumScore.
			int hintBonus = config.HintBonus.StartScore - config.HintBonus.Penalty * TotalHintsUsed;
			return Math.Max(hintBonus, config.HintBonus.MinimumScore);
		}

		public int GetAccuracyBonus()
		{
			int accuracyBonus = config.AccuracyBonus.StartScore - config.AccuracyBonus.Penalty * totalTouchesMissed;
			return Math.Max(accuracyBonus, config.AccuracyBonus.MinimumScore);
		}

		public int GetGrossPlaytimeInSeconds()
		{
			// Before Finish this reads the running clock; pauses are included either way.
			if (finishTime == DateTime.MinValue)
			{
				var currentPlaytimeSpan = Scheduler.UtcNow - startTime;
				return (int)currentPlaytimeSpan.TotalSeconds;
			}
			
			return (int)(finishTime - startTime).TotalSeconds;
		}

		public double GetNetPlaytimeInMilliseconds()
		{
			// Relies on Finish having set finishTime; paused time is subtracted.
			return (finishTime - startTime).TotalMilliseconds - totalPauseTime;
		}

		public static int CalculateCoins(int score)
		{
			// Integer division drops the remainder: 25999 points give 2 coins.
			return score / ScoreToCoinsDivisor;
		}
	}
}
