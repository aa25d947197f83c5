/*
 * Runs the settings popup, which has one panel controller per tab and shows only the panel whose
 * tab toggle is on. Init sets the texts, builds and initialises the panels, and wires the
 * listeners. It then selects the first tab, hides the last tab outside the CI environment, and
 * displays the popup before running the base init. Closing hides every panel and the popup.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Settings
{
	public class SettingsController : PopupSceneController<SettingsController, SettingsRoot>
	{
		private const int StartTab = 0;
		private readonly List<SettingsPanelController> controllers = new List<SettingsPanelController>();

		[Inject] public BlurController BlurController { private get; set; }

		public IEnumerator Init(RectTransform origin)
		{
			InitTexts();
			InitSubControllers();
			AddListeners();
			// Every toggle is cleared before the start tab is turned on, so the following
			// SelectTab shows exactly one panel.
			SceneRoot.Tabs.ForEach(t => t.isOn = false);
			SceneRoot.Tabs[StartTab].isOn = true;

			if (AppEnvironment.GetCurrent() != AppEnvironment.CI)
			{
				SceneRoot.Tabs[SceneRoot.Tabs.Count - 1].gameObject.SetActive(false);
			}

			SelectTab();

			return Display(origin).ContinueWith(() => base.Init());
		}

		public void IncrementSimulatedHOGameplaysCounter()
		{
			var debugController = GetDebugController();
			debugController.IncrementSimulatedHOGameplaysCounter();
		}

		private SettingsDebugController GetDebugController()
		{
			// First throws if no debug controller exists, which is the case until
			// InitSubControllers has run.
			return controllers.Where(c => c is SettingsDebugController).Cast<SettingsDebugController>().First();
		}
		
		private void InitSubControllers()
		{
			// Panels are created only once. A later Init reuses them but still calls each panel's
			// Init, which hides it again.
			if (!controllers.Any())
			{
				controllers.Add(InjectionFactory.Create<SettingsBasicController>(SceneRoot.BasicPanel));
				controllers.Add(InjectionFactory.Create<SettingsAdvancedController>(SceneRoot.AdvancedPanel));
				controllers.Add(InjectionFactory.Create<SettingsDebugController>(SceneRoot.DebugPanel));
			}
			controllers.ForEach(c => c.Init ());
			
			SceneRoot.Tabs.ForEach(t =>
				t.onValueChanged.AddListener((eventData) => SelectTab()));
		}
		
		public void SelectTab()
		{
			// Panels and toggles are paired by list index, so Tabs must hold at least as many
			// toggles as there are controllers, three here.
			for (int i = 0; i < controllers.Count; i++)
			{
				controllers[i].SetActive(SceneRoot.Tabs[i].isOn);
			}
		}

		private void InitTexts()
		{
			SceneRoot.HeadlineTxt.text = LocalisationService.GetText ("popup.settings.popup.title");
			SceneRoot.BasicTabTitle.text = LocalisationService.GetText ("popup.settings.tab.basic");
			SceneRoot.AdvancedTabTitle.text = LocalisationService.GetText ("popup.settings.tab.advanced");
			SceneRoot.CloseButtonText.text = LocalisationService.GetText ("popup.settings.confirm");
		}

		protected override void AddListeners()
		{
			SceneRoot.BlockingBackground.onClick.AddListener (delegate
			{
				OnCloseAction ();
			});
			SceneRoot.CloseButton.onClick.AddListener (OnCloseAction);
			base.AddListeners();
		}

		/// <summary>
		/// Unlike Close, this path also removes the blur after hiding.
		/// </summary>
		protected override void OnCloseAction()
		{
			controllers.ForEach(c => c.OnHide());
			Hide();
			BlurController.Unblur();
		}

		/// <summary>
		/// Hides the panels and the popup but leaves the blur in place.
		/// </summary>
		public void Close()
		{
			controllers.ForEach (c => c.OnHide ());
			Hide ();
		}

		public override void Dispose()
		{
			controllers.ForEach(c => c.SafeDispose());
			base.Dispose();
		}
	}
}
