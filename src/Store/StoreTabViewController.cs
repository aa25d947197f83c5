/*
 * Binds one tab view to a category. Clicks call the select action, and the dispatcher's animation
 * event calls the highlight action. Setting Expanded drives the animator flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Store
{
	public class StoreTabViewController
	{
		private readonly int ExpandedParameter = Animator.StringToHash("Expanded");
		/// <summary>
		/// A static registry shared by all instances records which controller owns each view. A new
		/// Init on the same view strips the earlier controller's handlers, so listeners do not pile
		/// up across repeated Inits.
		/// </summary>
		private static readonly Dictionary<StoreTabView, StoreTabViewController> ActiveControllers =
			new Dictionary<StoreTabView, StoreTabViewController>();
		private StoreTabView view;
		private UnityAction clickHandler;
		private Action highlightHandler;

		private void RemoveHandlers()
		{
			if (clickHandler != null) view.Button.onClick.RemoveListener(clickHandler);
			if (highlightHandler != null) view.AnimationEventDispatcher.OnAction -= highlightHandler;
			clickHandler = null;
			highlightHandler = null;
		}

		public bool Expanded
		{
			set { view.Animator.SetBool(ExpandedParameter, value); }
		}

		public virtual void Init(StoreTabView view, StoreCategory storeCategory, Action<StoreCategory> selectCategoryAction,
			Action<StoreCategory> moveHighlightAction)
		{
			if (ActiveControllers.TryGetValue(view, out StoreTabViewController previous)) previous.RemoveHandlers();
			ActiveControllers[view] = this;
			this.view = view;
			clickHandler = () => { selectCategoryAction(storeCategory); };
			highlightHandler = () => { moveHighlightAction(storeCategory); };
			view.Button.onClick.AddListener(clickHandler);
			view.AnimationEventDispatcher.OnAction += highlightHandler;
		}
	}
}
