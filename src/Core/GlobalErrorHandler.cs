/*
 * Turns the first unhandled exception into an error screen. Init records the main thread and
 * subscribes to Unity's log callbacks. An Exception-type log on that thread, or a direct
 * HandleError call, runs a one-time shutdown: it stops coroutines, reports the error, disposes the
 * scheduler and persistence proxy, stops state serialisation and re-enables the event system. It
 * then loads the "Error" scene and shows its popup. The injected properties must be set before
 * HandleError runs, and Dispose unsubscribes and clears the shared instance.
 */
using System;
using System.Collections;

using Alsanor.Adv5.Services;
using Alsanor.Adv5.Error;
using Alsanor.Coroutines;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace Alsanor.Adv5.Core
{
	public class GlobalErrorHandler : IDisposable
	{
		static GlobalErrorHandler instance;

		/// <summary>
		/// Lets only the first error perform the shutdown; later errors are dropped until Init or
		/// Dispose resets the flag.
		/// </summary>
		bool isErrorHandled;

		int mainThreadId;

		public GlobalErrorHandler()
		{
		}

		public static GlobalErrorHandler Instance
		{
			get {
				if (instance == null) {
					instance = new GlobalErrorHandler();
				}
				return instance;
			}
		} 

		[Inject]
		public IScheduler Scheduler
		{
			private get;
			set;
		}

		[Inject]
		public IGameStateService GameStateService
		{
			private get;
			set;
		}

		[Inject]
		public EventSystemService EventSystemService
		{
			private get;
			set;
		}

		[Inject]
		public IErrorAnalyticsService ErrorAnalyticsService
		{
			private get;
			set;
		}

		[Inject]
		public IPersistenceStoreProxy PersistenceStoreProxy
		{
			private get;
			set;
		} 

		public void Init()
		{
			isErrorHandled = false;
			// Recorded because logMessageReceivedThreaded also fires for messages from other
			// threads, and HandleLogException compares against this id, so Init has to be called
			// on the main thread.
			mainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
			// A main-thread message can arrive through both events; isErrorHandled makes only the
			// first call act.
			Application.logMessageReceived += HandleLogException;
			Application.logMessageReceivedThreaded += HandleLogException;
		}

		public void Dispose()
		{
			Application.logMessageReceived -= HandleLogException;
			Application.logMessageReceivedThreaded -= HandleLogException;
			isErrorHandled = false;
			GlobalErrorHandler.instance = null;
		}

		public void HandleError(System.Exception exception)
		{
			if (!isErrorHandled)
			{
				isErrorHandled = true;
				CoroutineRunner.Shutdown();
				// Reports the error before the scheduler and persistence proxy are disposed.
				LogException(exception);
				Scheduler.Dispose();
				GameStateService.StopSerialising();
				PersistenceStoreProxy.Dispose();
				EventSystemService.EnableEventSystem();

				// Errors raised while loading or showing the popup are only reported, not fed back
				// into HandleError.
				Coroutines.Coroutines.Start(DisplayErrorPopup(exception).Catch((Exception popupException) => 
				{
					LogException(popupException);
				}));
			}
		}

		private void LogException(Exception exception) 
		{
			if (exception is CustomNetworkException)
			{
				ErrorAnalyticsService.ReportNetworkError((CustomNetworkException)exception);
			}
			else
			{
				ErrorAnalyticsService.ReportException(exception);
			}
		}

		IEnumerator DisplayErrorPopup(System.Exception exception)
		{			
			// Once the scene has loaded, finds the popup by the object name "Error", injects its
			// dependencies, then shows the exception.
			return Coroutines.Coroutines.OnComplete(SceneManager.LoadSceneAsync("Error").Yield(), delegate {
				ErrorPopup errorPopup = GameObject.Find("Error").GetComponent<ErrorPopup>();
				Alsanor.Adv5.StartBehaviour.Binder.injector.Inject(errorPopup);
				errorPopup.Show(exception);
			});
		}

		private void HandleLogException (string message, string stackTrace, LogType type) 
		{
			// Only Exception-type messages on the main thread are handled; errors, asserts and
			// exceptions logged on other threads are ignored.
			if (type == LogType.Exception && System.Threading.Thread.CurrentThread.ManagedThreadId == mainThreadId) 
			{
				System.Exception exception = new LoggableException(message, stackTrace);
				HandleError(exception);
			}
		}

		private void OnUnhandledException (object sender, UnhandledExceptionEventArgs args)
		{
			System.Exception exception = (System.Exception) args.ExceptionObject;
			HandleError(exception);
		}
	}
}
