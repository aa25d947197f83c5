/*
 * Relays Unity application lifecycle callbacks from a LifeCycle component to the rest of the game.
 * Init opens a crash-report session and subscribes to the component's update, pause and quit
 * actions. Each frame, the registered ILifeCycleUpdate services are ticked with unscaled delta
 * time. Pausing records when the app went to background and ends the crash session. Resuming
 * either opens a new session and fires OnReturnFromBackground, or, after too long away with hard
 * reload enabled, drops listeners, disposes services and loads the hard reload scene.
 */
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HardReload;
using Alsanor.Coroutines;
using Object = UnityEngine.Object;

namespace Alsanor.Adv5.Services
{
	public class LifeCycleService : IDisposable
	{
		private readonly NLog.Log Log = NLog.Log.Logger<LifeCycleService>();
		private Core.LifeCycle lifeCycle;
		private TimeSpan backgroundTimeThreshold;
		private bool isPaused;
		private bool isHardReloadEnabled;
		private List<ILifeCycleUpdate> updateList = new List<ILifeCycleUpdate>();
		/// <summary>
		/// MinValue marks that the app has not yet gone to background, which RequiresHardReload
		/// treats as no reload.
		/// </summary>
		private DateTime backgroundEnterBegin = DateTime.MinValue;

		[Inject]
		public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

		[Inject]
		public SceneLoader SceneLoader { private get; set; }

		[Inject]
		public IScheduler Scheduler { private get; set; }

		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		[Inject]
		public CrashReportService CrashReportService { private get; set; }

		/// <summary>
		/// Events start with an empty handler so Invoke never meets a null delegate.
		/// </summary>
		public event Action OnEnterBackground = () => { };
		public event Action OnReturnFromBackground = () => { };
		public event Action OnQuit = () => { };

		public void Init(Core.LifeCycle lifeCycleComponent, TimeSpan backgroundTimeThreshold)
		{
			Assert.That(lifeCycleComponent != null, "LifeCycle can't be null!");
			this.lifeCycle = lifeCycleComponent;
			this.backgroundTimeThreshold = backgroundTimeThreshold;
			UnityEngine.Debug.Log("Init LifeCycleService...");
			Log.Info("Init LifeCycleService...");
			InitCrashReportController();

			lifeCycle.OnUpdate += Update;
			lifeCycle.OnApplicationPauseAction += OnApplicationPause;
			lifeCycle.OnApplicationQuitAction += OnApplicationQuit;
			isPaused = false;

			EnableHardReload();
		}

		/// <summary>
		/// Needs Init to have run, since it dereferences lifeCycle before clearing it.
		/// </summary>
		public void Dispose()
		{
			lifeCycle.OnUpdate -= Update;
			lifeCycle.OnApplicationPauseAction -= OnApplicationPause;
			lifeCycle.OnApplicationQuitAction -= OnApplicationQuit;
			lifeCycle = null;

			RemoveServiceListener();
		}

		public void RegisterService(ILifeCycleUpdate service)
		{
			if (updateList.Contains(service))
			{
				Log.Warn("Service typeof {0} is already registered!", service);
			}
			else
			{
				updateList.Add(service);
			}
		}

		public void UnregisterService(ILifeCycleUpdate service)
		{
			if (updateList.Contains(service))
			{
				updateList.Remove(service);
				Log.Info("Unregister service typeof {0}", service);
			}
			else
			{
				Log.Warn("Can't unregister service typeof {0} because it's not registered!", service);
			}
		}

		public void DisableHardReload()
		{
			Log.Debug("Disable hard reload");
			isHardReloadEnabled = false;
		}

		public void EnableHardReload()
		{
			Log.Debug("Enable hard reload");
			isHardReloadEnabled = true;
		}

		public TimeSpan GetTimeSinceLastUnhandledCrash()
		{
			return Scheduler.UtcNow - CrashReportService.GetLastUnhandledCrash();
		}

		private void InitCrashReportController()
		{
			CrashReportService.CheckOldAndSetNewSessionMarker(Scheduler.UtcNow);
		}

		/// <summary>
		/// Registering or unregistering a service from inside an Update call changes updateList
		/// during the foreach, which throws InvalidOperationException.
		/// </summary>
		private void Update()
		{
			foreach (var updateListener in updateList)
			{
				updateListener.Update(UnityEngine.Time.unscaledDeltaTime);
			}
		}

		private void OnApplicationPause(bool isPaused)
		{
			// Repeated reports of the same state are ignored, so background time is recorded once
			// per transition.
			var pauseStateChanged = this.isPaused != isPaused;
			if (!pauseStateChanged)
			{
				return;
			}

			this.isPaused = isPaused;
			Log.Debug("OnApplicationPause isPaused " + isPaused);
			if (isPaused)
			{
				EnterBackground();
			}
			else
			{
				ReturnFromBackground();
			}
		}

		private void EnterBackground()
		{
			backgroundEnterBegin = DateTime.UtcNow;
			OnEnterBackground.Invoke();
			CrashReportService.EndSession();
		}

		private void ReturnFromBackground()
		{
			NotifyErrorAnalytics();
			TryAddBreadcrumb("return from background");
			// On hard reload, OnReturnFromBackground is not raised and no new session marker is
			// set. Listeners are cleared first, then every registered service is disposed, while
			// updateList itself keeps its entries.
			if (RequiresHardReload())
			{
				TryAddBreadcrumb("start hard reload");
				RemoveServiceListener();
				updateList.ForEach(e => e.SafeDispose());
				Alsanor.Coroutines.Coroutines.Start(SceneLoader.Load<HardReloadController>(typeof(HardReloadRoot)));
			}
			else
			{
				CrashReportService.CheckOldAndSetNewSessionMarker(Scheduler.UtcNow);
				OnReturnFromBackground.Invoke();
			}
		}

		private void OnApplicationQuit()
		{
			CrashReportService.EndSession();
			OnQuit.Invoke();
		}

		private void NotifyErrorAnalytics()
		{
			if (ErrorAnalyticsService.IsInitialized())
			{
				ErrorAnalyticsService.NotifyStart();
			}
		}

		private void TryAddBreadcrumb(string message)
		{
			if (ErrorAnalyticsService.IsInitialized())
			{
				ErrorAnalyticsService.AddBreadcrumb(message);
			}
		}

		/// <summary>
		/// Example: with a 10-minute threshold, going to background at 12:00 and resuming at 12:15
		/// UTC gives 15 minutes, which is more than 10, so a reload starts; resuming at 12:05 does
		/// not. The check uses DateTime.UtcNow, the same clock EnterBackground wrote with.
		/// </summary>
		private bool RequiresHardReload()
		{
			if (!isHardReloadEnabled)
			{
				return false;
			}

			if (backgroundEnterBegin.Equals(DateTime.MinValue))
			{
				return false;
			}

			Log.Debug("enter background time: {0}", backgroundEnterBegin);
			Log.Debug("enter foreground time: {0}", DateTime.UtcNow);

			return DateTime.UtcNow - backgroundEnterBegin > backgroundTimeThreshold;
		}

		private void RemoveServiceListener()
		{
			// Resets the enter and return events to no-op handlers, dropping all their
			// subscribers; OnQuit keeps its subscribers.
			OnEnterBackground = () => { };
			OnReturnFromBackground = () => { };
		}
	}
}
