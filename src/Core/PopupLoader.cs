/*
 * Starts popup scenes and keeps a list of the open ones, keyed by controller type. Load builds a
 * coroutine chain that loads the scene through SceneLoader and then runs an optional callback with
 * the controller. It starts and records the chain unless the popup may be suppressed and another
 * entry is already recorded. Hide removes one entry by controller type, and each load, suppression
 * and hide leaves a breadcrumb in the error analytics service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services.Extensions;

namespace Alsanor.Adv5.Core
{
  public class PopupLoader
  {
    /// <summary>
    /// One entry per started popup: its controller type and chain; a type loaded twice gets two
    /// entries and Hide removes only the first.
    /// </summary>
    readonly List<Tuple<Type, IEnumerator>> popupEntries = new List<Tuple<Type, IEnumerator>>();
    
    [Inject]
    public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }
    [Inject]
    public SceneLoader SceneLoader { private get; set; }
    
    public void Load<TSceneRoot, TSceneController>(
        LoadSceneMode mode = LoadSceneMode.Additive,
        bool skipInit = true,
        Func<TSceneController, IEnumerator> afterLoad = null,
        bool canBeSuppressed = false)
        where TSceneRoot : PopupSceneRoot<TSceneRoot, TSceneController>
        where TSceneController : PopupSceneController<TSceneController, TSceneRoot>
    {
      var executionChain = CreateExecutionChain<TSceneRoot, TSceneController>(mode, skipInit, afterLoad);
      
      // A suppressible popup is dropped without loading while any entry exists; all other popups
      // load even over open ones.
      if (!HasEntries() || !canBeSuppressed)
      {
        executionChain.StartAndCatch();
        AddPopupEntry(typeof(TSceneController), executionChain);
        ErrorAnalyticsService.AddBreadcrumb(string.Format("loading popup of type {0}", typeof(TSceneRoot)));
      }
      else
      {
        ErrorAnalyticsService.AddBreadcrumb(string.Format("suppressing popup of type {0}", typeof(TSceneRoot)));
      }
    }
    
    /// <summary>
    /// useQueue is passed on as canBeSuppressed, so true means the popup is skipped when another is
    /// open.
    /// </summary>
    public void LoadAction<TSceneRoot, TSceneController>(
        LoadSceneMode mode = LoadSceneMode.Additive,
        bool skipInit = true,
        Action<TSceneController> afterLoad = null,
        bool useQueue = false)
        where TSceneRoot : PopupSceneRoot<TSceneRoot, TSceneController>
        where TSceneController : PopupSceneController<TSceneController, TSceneRoot>
    {
      Load<TSceneRoot, TSceneController>(mode, skipInit, controller =>
      {
        // Wraps the synchronous callback in a coroutine to fit Load's Func signature; a null
        // callback leaves an empty step.
        return Alsanor.Coroutines.Coroutines.Empty().ContinueWith(()=>
        {
          if (afterLoad != null)
          {
            afterLoad.Invoke(controller);
          }
        });
      }, useQueue);
    }

    public bool HasEntries()
    {
      return popupEntries.Any();
    }

    public void Reset()
    {
      popupEntries.Clear();
    }
    
    public void Hide<TSceneController, TSceneRoot>()
      where TSceneController : PopupSceneController<TSceneController, TSceneRoot>
      where TSceneRoot : PopupSceneRoot<TSceneRoot, TSceneController>
    {
      // If no entry matches, FirstOrDefault yields null and Remove finds nothing, so hiding an
      // unrecorded popup only logs.
      popupEntries.Remove(popupEntries.FirstOrDefault(entry =>
      {
        return entry.Item1 == typeof(TSceneController);
      }));
      ErrorAnalyticsService.AddBreadcrumb(string.Format("hiding popup of type {0}", typeof(TSceneRoot)));
    }
    
    IEnumerator CreateExecutionChain<TSceneRoot, TSceneController>(
        LoadSceneMode mode,
        bool skipInit,
        Func<TSceneController, IEnumerator> afterLoad)
        where TSceneRoot : PopupSceneRoot<TSceneRoot, TSceneController> 
        where TSceneController : PopupSceneController<TSceneController, TSceneRoot>
    {
      // The second step's result, the loaded controller, is passed into the third step for
      // afterLoad.
      return Alsanor.Coroutines.Coroutines.Empty()
              .ContinueWith(() => SceneLoader.Load<TSceneController>(typeof(TSceneRoot), mode, skipInit))
              .ContinueWith(controller => afterLoad.SafeInvoke(controller));
    }
    
    void AddPopupEntry(Type type, IEnumerator chain)
    {
      popupEntries.Add(new Tuple<Type, IEnumerator>(type, chain));
    }
  }
}
