using System;
using UnityEngine;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Store
{
	public class StoreTabViewController
	{
		private readonly int ExpandedParameter = Animator.StringToHash("Expanded");
		private StoreTabView view;

		public bool Expanded
		{
			set { view.Animator.SetBool(ExpandedParameter, value); }
		}

		public virtual void Init(StoreTabView view, StoreCategory storeCategory, Action<StoreCategory> selectCategoryAction,
			Action<StoreCategory> moveHighlightAction)
		{
			this.view = view;
			view.Button.onClick.AddListener(() => { selectCategoryAction(storeCategory); });
			view.AnimationEventDispatcher.OnAction += () => { moveHighlightAction(storeCategory); };
		}
	}
}
