/*
 * Base for a settings tab panel that wraps a view GameObject. Init hides the view, SetActive shows
 * or hides it, and OnHide is an empty hook that subclasses override to react when the popup
 * closes.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Settings
{
	using UnityEngine;
	using System;

	public abstract class SettingsPanelController : IDisposable
	{
		private readonly GameObject viewGameObject;

		[Inject] public InjectionFactory InjectionFactory { protected get; set; }
		[Inject] public LocalisationService LocalisationService { protected get; set; }

		public abstract void Dispose();

		protected SettingsPanelController (GameObject view)
		{
			this.viewGameObject = view;
		}
		
		public virtual void Init()
		{
			SetActive(false);
		}
		
		public void SetActive(bool value)
		{
			viewGameObject.SetActive(value);
		}
		
		public virtual void OnHide()
		{}
	}
}
