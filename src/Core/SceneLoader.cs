/*
 * Loads Unity scenes keyed by a Type and turns each scene's SceneRoot into an injected
 * ISceneController, which is cached in loadedControllers. Requests for a type that is still
 * loading share one Future from scenesLoading. Requests for a type that is already loaded re-run
 * setup on the cached controller. Each canvas setup raises a shared sorting order by 10, and a
 * Single-mode load resets it and cancels pending loads. UnloadAsync unloads sub-scenes before the
 * scene itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.injector.api;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Core
{
	public class SceneLoader
	{
		[Inject]
		public IInjector Injector { private get; set; }

		[Inject]
		public IBackButtonService BackButtonService { private get; set; }

		/// <summary>
		/// Raised by 10 before each canvas setup, so after a reset the first canvas gets 10 and the
		/// next gets 20.
		/// </summary>
		private int sortingOrder;
		
		/// <summary>
		/// In-flight loads. An entry leaves when its load registers a controller, when it fails, or
		/// when it is cancelled as a deferred sub-scene.
		/// </summary>
		private Dictionary<Type, Future<ISceneController>> scenesLoading = new Dictionary<Type, Future<ISceneController>>();
		/// <summary>
		/// Keyed by the Type passed to Load; SceneRoot removes its entry under typeof(TSceneRoot)
		/// when destroyed.
		/// </summary>
		private Dictionary<Type, ISceneController> loadedControllers = new Dictionary<Type, ISceneController>();

		public SceneLoader()
		{
			this.sortingOrder = 0;
		}

		// This is used for canvas sorting when possible
		public int SortingOrder
		{
			get { return this.sortingOrder; }
		}

		/// <summary>
		/// The reset and the cancel happen at call time, before the caller drives the returned
		/// enumerator. The back button stays disabled until the continuation hands back the
		/// controller.
		/// </summary>
		public IEnumerator<T> Load<T>(Type type, LoadSceneMode mode = LoadSceneMode.Additive, bool skipInit = false) where T : ISceneController
		{
			this.TryToResetSortingOrder(mode);
			this.TryToCancelLoadingScenes(mode);

			this.BackButtonService.Disable(false);

			return this.Load(type, mode, skipInit).Cast<T>().ContinueWith(controller =>
			{
				this.BackButtonService.Enable(false);
				return controller;
			});
		}

		/// <summary>
		/// Starts the unload without waiting for it to finish.
		/// </summary>
		public void Unload(Type type)
		{
			this.UnloadAsync(type).StartAndCatch();
		}

		/// <summary>
		/// Only yields once when the type is not loaded. Never touches loadedControllers; the entry
		/// leaves through RemoveController when the scene root is destroyed.
		/// </summary>
		public IEnumerator UnloadAsync(Type type)
		{
			if (this.loadedControllers.ContainsKey(type))
			{
				ISceneController sceneController = this.loadedControllers[type];
				SceneRoot sceneRoot = sceneController.GetSceneRoot();
				foreach (Type childType in sceneRoot.GetSubScenes())
				{
					// Every type from GetSubScenes must already be loaded, or this indexer throws
					// KeyNotFoundException. Sub-scenes whose root has DontDestroyOnLoad stay
					// loaded.
					ISceneController childSceneController = this.loadedControllers[childType];
					SceneRoot childSceneRoot = childSceneController.GetSceneRoot();
					if (childSceneRoot.GetComponent<DontDestroyOnLoad>() == null)
					{
						yield return SceneManager.UnloadSceneAsync(childType.SceneName());
					}
				}
				
				foreach (Type childType in sceneRoot.GetDeferredSubScenes())
				{
					ISceneController deferredSceneController = null;
					Future<ISceneController> loadingScene = null;
					// A deferred sub-scene may still be loading. Its future is cancelled and
					// dropped before the code checks whether it already finished.
					if (scenesLoading.TryGetValue(childType, out loadingScene))
					{
						loadingScene.Cancel();
						scenesLoading.Remove(childType);
					}

					if (loadedControllers.TryGetValue(childType, out deferredSceneController))
					{
						SceneRoot childSceneRoot = deferredSceneController.GetSceneRoot();
						if (childSceneRoot.GetComponent<DontDestroyOnLoad>() == null)
						{
							yield return SceneManager.UnloadSceneAsync(childType.SceneName());
						}
					}
				}
				yield return SceneManager.UnloadSceneAsync(type.SceneName()).Yield();
			}

			yield return null;
		}


		//PUBLIC
		public bool IsVisible<T>() where T : SceneRoot
		{
			Type type = typeof(T);
			if (this.loadedControllers.ContainsKey(type))
			{
				ISceneController controller = this.loadedControllers[type];
				return controller.HasActiveSceneRoot();
			}

			return false;
		}

		public void RemoveController(Type type)
		{
			if (this.loadedControllers.ContainsKey(type))
			{
				this.loadedControllers.Remove(type);
			}
		}

		public List<ISceneController> GetLoadedControllers()
		{
			return this.loadedControllers.Values.ToList();
		}
		
		public T GetLoadedController<T>() where T : ISceneController
		{
			return (T)this.GetLoadedController(typeof(T));
		}
		
		/// <summary>
		/// Compares exact runtime types, so a subclass does not match. Returns null when nothing
		/// matches.
		/// </summary>
		public ISceneController GetLoadedController(Type sceneControllerType)
		{
			ISceneController result = null;
			foreach (KeyValuePair<Type, ISceneController> controller in this.loadedControllers)
			{
				if (controller.Value.GetType() == sceneControllerType)
				{
					result = controller.Value;
					break;
				}
			}

			return result;
		}

		public bool HasControllerLoaded(Type sceneControllerType)
		{
			foreach (KeyValuePair<Type, ISceneController> controller in this.loadedControllers)
			{
				if (controller.Value.GetType() == sceneControllerType)
				{
					return true;
				}
			}

			return false;
		}
		
		public bool HasRootLoaded(Type sceneRootType) {
			
			foreach (var controller in this.loadedControllers) {
				if (controller.Value.GetSceneRoot().GetType() == sceneRootType) {
					return true;
				}
			}

			return false;
		}
		
		//PRIVATE
		private void TryToResetSortingOrder(LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				this.sortingOrder = 0;
			}
		}

		/// <summary>
		/// Single mode replaces every open scene, so all pending loads are cancelled and the table
		/// is emptied.
		/// </summary>
		private void TryToCancelLoadingScenes(LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (var pair in this.scenesLoading)
				{
					pair.Value.Cancel();
				}

				this.scenesLoading.Clear();
			}
		}

		// Initializes strange context
		private IEnumerator<ISceneController> Load(Type type, LoadSceneMode mode, bool skipInit)
		{
			// A type that is already loaded is not loaded again, and the mode argument is ignored
			// in that case.
			return !this.loadedControllers.ContainsKey(type)
				       ? this.LoadSceneAndCreateController(type, mode, skipInit)
				       : this.ReInitController(type, skipInit);
		}

		/// <summary>
		/// Gives the controller a new, higher sorting order and runs Init again unless skipInit is
		/// set.
		/// </summary>
		private IEnumerator<ISceneController> ReInitController(Type type, bool skipInit)
		{
			ISceneController controller = this.loadedControllers[type];

			this.SetupCanvas(controller);

			return !skipInit
				       ? controller.Init().ContinueWith(()=>controller)
				       : Coroutines.Coroutines.Yield<ISceneController>(controller);
		}

		private IEnumerator<ISceneController> LoadSceneAndCreateController(Type type, LoadSceneMode mode, bool skipInit)
		{
			// A second request for a type that is still loading awaits the first request's future;
			// its own mode and skipInit are ignored.
			if (this.scenesLoading.ContainsKey(type))
			{
				return this.scenesLoading[type].Await();
			}

			// The scene load starts as soon as this method is called, not when the result is
			// iterated.
			AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(type.SceneName(), mode);

			var loadingRoutine =
				asyncLoad.Yield()
				         .ContinueWith(() => type.SceneRoot())
				         .ContinueWith(sceneRoot => this.CreateSceneController(sceneRoot, skipInit))
				         .ContinueWith(controller =>
				         {
					         if (this.loadedControllers.ContainsKey(type))
					         {
						         throw new Exception(string.Format("A Scene of type: {0} was already loaded", type));
					         }
					         this.loadedControllers.Add(type, controller);
					         this.scenesLoading.Remove(type);

					         return controller;
				         });

			// On failure the handler removes the in-flight entry, so a later Load for the type
			// starts a fresh load.
			var future = loadingRoutine.CatchAndThrow(exception => this.scenesLoading.Remove(type)).Start();

			// Registered after starting, so later calls for this type take the early return above.
			this.scenesLoading.Add(type, future);

			return future.Await();
		}

		private IEnumerator<ISceneController> CreateSceneController(SceneRoot sceneRoot, bool skipInit)
		{
			// The generic SceneRoot creates the controller on the first call and binds it in the
			// global binder.
			ISceneController controller = sceneRoot.GetController();
			controller.SetSceneRoot(sceneRoot);
			this.SetupCanvas(controller);
			
			controller.InitContext(this.Injector.binder);
			this.Injector.Inject(controller);

			// Init runs only after one end-of-frame wait that follows the context setup and
			// injection.
			return AwaitConstants.WaitForEndOfFrame.Yield().ContinueWith(() =>
			{
				return !skipInit
					       ? controller.Init().ContinueWith(() => controller)
					       : Coroutines.Coroutines.Yield<ISceneController>(controller);
			});
		}

		private void SetupCanvas(ISceneController controller)
		{
			// The compound assignment yields the new value: from 0, the controller receives 10 and
			// the field stays at 10.
			controller.SetupCanvas(this.sortingOrder += 10);
		}
	}
}
