/*
 * Connects a scene's injection context and its scene root, then loads the scene's sub-scenes and
 * marks it ready. The caller is expected to call SetSceneRoot and InitContext before Init. Init
 * loads each sub-scene type returned by the root, one after another and additively, through
 * SceneLoader. When the last one has loaded, ChildrenInitialized turns the event system on and
 * sets IsInitialized. Dispose clears that flag, unbinds the context with the stored binder and
 * strips button and pointer listeners from the root's hierarchy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Utils;
using Screen = UnityEngine.Screen;

namespace Alsanor.Adv5.Core
{
    /// <summary>
    /// Variant that builds its own injection context; Activator.CreateInstance needs
    /// TInjectionContext to have a public parameterless constructor, and the context exists before
    /// InitContext binds it.
    /// </summary>
    public class SceneController<TSceneController, TSceneRoot, TInjectionContext> :
        SceneController<TSceneController, TSceneRoot>
        where TSceneController : SceneController<TSceneController, TSceneRoot>
        where TSceneRoot : SceneRoot<TSceneRoot, TSceneController>
        where TInjectionContext : IInjectionContext
    {
        public SceneController()
        {
            context = Activator.CreateInstance<TInjectionContext>();
        }
    }

    /// <summary>
    /// Self-referencing generic parameters let a concrete controller and its scene root name each
    /// other's exact types; the [Inject] properties are set from outside, and subclasses read them
    /// through the protected getters.
    /// </summary>
    public class SceneController<TSceneController, TSceneRoot> : IDisposable, ISceneController
        where TSceneController : SceneController<TSceneController, TSceneRoot>
        where TSceneRoot : SceneRoot<TSceneRoot, TSceneController>
    {
        [Inject]
        public InjectionFactory InjectionFactory { protected get; set; }

        [Inject]
        public LocalisationService LocalisationService { protected get; set; }

        [Inject]
        public SceneLoader SceneLoader { protected get; set; }

        [Inject]
        public IScheduler Scheduler { protected get; set; }

        [Inject]
        public EventSystemService EventSystemService { protected get; set; }

        [Inject]
        public AudioService AudioService { protected get; set; }

        [Inject]
        public ITrackingService TrackingService { protected get; set; }

        [Inject]
        public IErrorAnalyticsService ErrorAnalyticsService { protected get; set; }

        [Inject]
        public PopupLoader PopupLoader { protected get; set; }

        public TSceneRoot SceneRoot { get; private set; }
        public bool IsInitialized { get; protected set; }

        protected strange.extensions.injector.api.IInjectionBinder binder;
        protected IInjectionContext context;

        public SceneController()
        {
            IsInitialized = false;
        }

        public void SetSceneRoot(SceneRoot sceneRoot)
        {
            // The cast throws InvalidCastException if the root passed in is not a TSceneRoot.
            this.SceneRoot = (TSceneRoot)sceneRoot;
        }

        public SceneRoot GetSceneRoot()
        {
            return this.SceneRoot;
        }

        public virtual void SetupCanvas(int sortingOrder)
        {
            // A root that carries DontOverrideCanvasSorting keeps its own sorting order, and a
            // root without a Canvas is skipped.
            if (SceneRoot.gameObject.GetComponent<DontOverrideCanvasSorting>() == null)
            {
                if (SceneRoot.Canvas != null)
                {
                    SceneRoot.Canvas.sortingOrder = sortingOrder;
                }
            }
        }

        public void InitContext(strange.extensions.injector.api.IInjectionBinder binder)
        {
            // The binder is stored for the Unbind call in Dispose; when there is no context, which
            // is the case in the two-argument form unless a subclass sets one, nothing is bound.
            this.binder = binder;
            context?.Bind(binder);
        }

        public virtual IEnumerator Init()
        {
            return ContinueWithChildLoading();
        }

        public virtual IEnumerator ContinueWithChildLoading()
        {
            // Chains the child loads and then ChildrenInitialized, so IsInitialized becomes true
            // only after every sub-scene has loaded.
            return LoadChildren(SceneRoot.GetSubScenes()).ContinueWith(ChildrenInitialized);
        }

        public virtual IEnumerator ChildrenInitialized()
        {
            EventSystemService.EnableEventSystem();
            IsInitialized = true;
            return Alsanor.Coroutines.Coroutines.Empty();
        }

        public virtual void Dispose()
        {
            IsInitialized = false;
            // Unbind and PopupLoader.Reset run only when a context exists; listener removal runs
            // in both cases.
            if (context != null)
            {
                context.Unbind(binder);
                PopupLoader.Reset();
            }

            RemoveListeners();
        }

        protected float SubSceneLoadProgress()
        {
            // With no sub-scenes there is nothing left to wait for, so the method reports full
            // progress.
            if (SceneRoot.GetSubScenes().Length == 0)
            {
                return 1;
            }

            var subScenes = new List<Type>();
            foreach (var scene in SceneRoot.GetSubScenes())
            {
                // Each loaded type counts once, even if it appears more than once in the list.
                if (!subScenes.Contains(scene) && SceneLoader.HasRootLoaded(scene))
                {
                    subScenes.Add(scene);
                }
            }

            // Example: 3 sub-scenes with 1 root loaded gives (1+1)/(3+1) = 0.5; the +1 on both
            // sides keeps the value above 0 before anything has loaded.
            return ((float)(subScenes.Count + 1)) / (SceneRoot.GetSubScenes().Length + 1);
        }

        protected virtual IEnumerator LoadChildren(Type[] scenes)
        {
            var result = Alsanor.Coroutines.Coroutines.Empty();
            foreach (var scene in scenes)
            {
                // Per-iteration copy captured by the lambda, which runs only once the previous
                // load in the chain has finished.
                var lambdaScene = scene;
                result = result.ContinueWith(() => 
                    SceneLoader.Load<ISceneController>(lambdaScene, LoadSceneMode.Additive));
            }

            return result;
        }

        protected virtual void RemoveListeners()
        {
            if (this.SceneRoot != null)
            {
                this.SceneRoot.transform.RemoveAllButtonListeners();
                this.SceneRoot.transform.RemoveAllPointerListeners();
            }
        }
    }
}
