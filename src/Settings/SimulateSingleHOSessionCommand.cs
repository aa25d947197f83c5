/*
 * Simulates one hidden-object scene session without playing it. Inside a GameStateService.Save
 * callback, it may deduct energy, then picks a scene and awards a fixed score from the per-star
 * table, coins and chests. It then finishes the scene and grants a star box if the star count
 * rose. Execute calls UpdateUI after Save returns, which refreshes HUD resources and increments
 * the settings counter of simulated sessions.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HiddenObject;
using Alsanor.Adv5.Services;
using static Alsanor.Adv5.Services.SceneChestConfig;
using System.Linq;
using NLog;
using Alsanor.Adv5.Hud;

namespace Alsanor.Adv5.Settings
{
  public class SimulateSingleHOSessionCommand : ICommand
  {
    readonly NLog.Log Log = NLog.Log.Logger<SimulateSingleHOSessionCommand>();


    /// <summary>
    /// Indexed by the scene's star count before the session, so it needs an entry for every
    /// possible star value.
    /// </summary>
    readonly int[] scoreEstimatesPerStar;
    readonly bool deductEnergy;

    public SimulateSingleHOSessionCommand(int[] scoreEstimatesPerStar, bool deductEnergy)
    {
      this.scoreEstimatesPerStar = scoreEstimatesPerStar;
      this.deductEnergy = deductEnergy;
    }

    // Injections
    [Inject]
    public InjectionFactory InjectionFactory { private get; set; }
    [Inject]
    public IGameStateService GameStateService { private get; set; }
    [Inject]
    public SceneStateService SceneStateService { private get; set; }
    [Inject]
    public CurrencyStateService CurrencyStateService { private get; set; }
    [Inject]
    public StarBoxStateService StarBoxStateService { private get; set; }
    [Inject]
    public HudViewControllerService HudViewControllerService { private get; set; }
	[Inject]
	public SettingsController SettingsController { private get; set; }
	[Inject]
	public EnergyStateService EnergyStateService { private get; set; }
    // Injections End

    public void Execute()
    {
      // Game
      GameStateService.Save(() =>
      {
        // Energy is consumed before a scene is chosen, so it is spent even on the
        // mastered-fallback path.
        if (deductEnergy)
        {
          EnergyStateService.ConsumeEnergyForScene();
          Log.Info($"Spent {EnergyStateService.GetEnergyPerScene()} Energy");
        }
        SceneState scene = GetSceneToPlay();
        // The star count is captured before FinishHiddenObjectScene so that it can be compared
        // afterwards.
        int stars = scene.Stars;
        Log.Info($"<---- Played Scene {scene.Id}({stars} Stars) ---->");

        // A scene with 2 stars earns scoreEstimatesPerStar[2]; with the default AutoplaySettings
        // table that is 436800.
        int earnedScore = scoreEstimatesPerStar[scene.Stars];
        Log.Info($"[Score]Earned Score: {earnedScore}");
        RewardCoins(earnedScore);
        RewardChests();

        SceneStateService.FinishHiddenObjectScene(scene, earnedScore, scene.WillFindClue(), 0, true);

        int newstars = scene.Stars;
        // Only a change in Stars triggers a box, so replaying a scene without gaining a star
        // grants none.
        bool gotNewStar = stars != newstars;
        if (gotNewStar)
        {
          Log.Info($"[Score]Got new star ({newstars} in total)");
          RewardBox(scene);
        }
      });

      UpdateUI();
    }

    void RewardCoins(int score)
    {
      int coins = SceneScoring.CalculateCoins(score);
      var config = new CostConfig() { CurrencyType = CurrencyType.Coins, Amount = coins };
      CurrencyStateService.AddCurrency(config);
      Log.Info($"[Score]Rewarded {coins}x Coins");
    }

    void RewardChests()
    {
      var picker = InjectionFactory.Create<SceneChestPicker>();
      var rewardControllerFactory = InjectionFactory.Create<RewardControllerFactory>();
      var chests = picker.Pick();
      var rewardControllers = rewardControllerFactory.Create(chests.Select(chest => chest.Reward));

      foreach (var rewardController in rewardControllers)
      {
        rewardController.Claim();
        Log.Info($"[Chest]Claimed {rewardController.Amount}x {rewardController.Id}");
      }
    }

    void RewardBox(SceneState scene)
    {
      // The scene is checked after finishing, so a star that completes mastery yields a Mastered
      // box.
      var type = scene.IsMastered() ? BoxType.Mastered : BoxType.Starter;
      StarBoxStateService.Add(type, 1);
      Log.Info($"[Box]Claimed Starbox: {type}");
    }

    SceneState GetSceneToPlay()
    {
      // Takes the first unmastered hidden-object scene in Scenes order.
      SceneState scene = SceneStateService.Scenes.FirstOrDefault(s => s.Config.IsHiddenObjectScene && !s.IsMastered());
      bool isMastered = scene == null;
      if (isMastered)
      {
        // When every hidden-object scene is mastered, the command first tries to unlock a scene,
        // then finishes a trailing adventure scene (which unlocks again). If this still leaves no
        // new scene, the last hidden-object scene is replayed.
        TryUnlockScene();
        TryFinishAdventureScene();

        // fallback: play last HO scene
        scene = SceneStateService.Scenes.LastOrDefault(s => s.Config.IsHiddenObjectScene);
      }
      return scene;
    }

    void TryFinishAdventureScene()
    {
      // Only the final entry of Scenes is considered, and only if it is an adventure scene.
      var lastScene = SceneStateService.Scenes.LastOrDefault();

      if (lastScene != null && lastScene.Config.IsAdventureScene())
      {
        SceneStateService.FinishAdventureScene(lastScene.Id);
        TryUnlockScene();
      }
    }

    void TryUnlockScene()
    {
      var sceneToUnlock = SceneStateService.GetSceneToUnlock();
      if (sceneToUnlock != null)
      {
        SceneStateService.Unlock(sceneToUnlock);
      }
    }

    void UpdateUI()
    {
      // Refreshes all HUD resources after the coins, chests and energy have changed.
      HudViewControllerService.UpdateAllResources(true);
      SettingsController.IncrementSimulatedHOGameplaysCounter();
    }
  }
}
