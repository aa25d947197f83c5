/*
 * Two IFullscreenService implementations. The null one reports no fullscreen, only logs, and never
 * raises OnFullscreenStateChanged. The WebGL one sets Screen.fullScreen, waits half a second, runs
 * enter or exit handling, then raises OnFullscreenStateChanged. After entering, a once-a-second
 * check notices when fullscreen was left by other means, raises the change once and stops.
 * Starting a new enter or exit disposes the pending delayed coroutine, so only the latest request
 * notifies.
 */
using System;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using Action = System.Action;

namespace Alsanor.Adv5.Services
{
	public class NullFullscreenService : IFullscreenService
    {
        #region Fields

		private readonly NLog.Log Log = NLog.Log.Logger<NullFullscreenService>();

        #endregion

        #region public methods

        public bool IsFullscreen()
        {
            return false;
        }

		public void EnterFullscreen()
		{
            Log.Info("Fullscreen mode is only supported in WebGL");
		}

		public void ExitFullscreen()
		{
            Log.Info("Fullscreen mode is only supported in WebGL");
		}
			
		public void ToggleFullscreen()
		{
            Log.Info("Fullscreen mode is only supported in WebGL");
		}

		public Action OnFullscreenStateChanged { get; set; }

        public bool SupportsFullscreenMode()
        {
            return false;
        }

        #endregion
    }

	public class WebGLFullscreenService : IFullscreenService
	{
		#region Fields

        [Inject]
        public IScheduler Scheduler { get; private set; }

        private Future fullscreenFuture;

        private IDisposable tickScheduleSecond;
		#endregion

		public Action OnFullscreenStateChanged { get; set; }

		#region public methods

        public bool IsFullscreen()
        {
            return Screen.fullScreen;
        }

		public void ToggleFullscreen()
		{
            if (IsFullscreen())
            {
                ExitFullscreen();
            }
            else
            {
                EnterFullscreen();
            }
		}

		public void EnterFullscreen()
		{
            Screen.fullScreen = true;
            // Disposing the pending coroutine keeps a quick toggle from firing both the enter and
            // the exit handlers.
            fullscreenFuture.SafeDispose();
			fullscreenFuture = Alsanor.Coroutines.Coroutines.Start(Alsanor.Coroutines.Coroutines.ContinueWith(Alsanor.Coroutines.Coroutines.ContinueWith(Alsanor.Coroutines.Coroutines.Yield(AwaitConstants.WaitHalfSecond), () => OnEnterFullscreen()), () => OnFullscreenChanged())); // this delay is needed because the resize event will be thrown too early
		}

		public void ExitFullscreen()
		{
            Screen.fullScreen = false;
            fullscreenFuture.SafeDispose();
			fullscreenFuture = Alsanor.Coroutines.Coroutines.Start(Alsanor.Coroutines.Coroutines.ContinueWith(Alsanor.Coroutines.Coroutines.ContinueWith(Alsanor.Coroutines.Coroutines.Yield(AwaitConstants.WaitHalfSecond), () => OnExitFullscreen()), () => OnFullscreenChanged())); // this delay is needed because the resize event will be thrown too early
		}

		private void OnEnterFullscreen() {
			// Dropping any earlier subscription keeps repeated enters down to one polling
			// callback.
			tickScheduleSecond.SafeDispose();
            tickScheduleSecond = Scheduler.ScheduleSecond(GetType().ToString(), CheckIfStillInFullscreenMode);
		}

		private void OnExitFullscreen() {
			OnResize();
		}
			
		private void OnFullscreenChanged () {
            OnFullscreenStateChanged?.Invoke();
		}

		/// <summary>
		/// Runs each second while fullscreen. Once Screen reports windowed, it runs exit handling,
		/// notifies and ends its own polling, so it fires once per exit.
		/// </summary>
		void CheckIfStillInFullscreenMode (DateTime arg1, float arg2)
		{
			if(!IsFullscreen()) {
				OnExitFullscreen();
                OnFullscreenChanged();
				tickScheduleSecond.SafeDispose();
			}
		}

        private static void OnResize()
		{
		}

		public bool SupportsFullscreenMode()
		{
            return false;
		}

		#endregion
	}
}
