/*
 * Shows one HUD group at a time and binds the per-resource view controllers to it. On first Init
 * it hides every group and builds one controller per resource type. Later Init calls only refresh
 * the resource values. Display, Hide and DisplayPrevious each build a DOTween sequence that slides
 * groups along Y between 180 and 0. The sequence's callbacks register the controllers with
 * HudViewControllerService for the group being shown and dispose them for the group leaving. The
 * current and previous fields carry the state between these calls.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Hud
{
	/// <summary>
	/// Controller whose scene root exposes the HUD groups; its sub-controllers are created once and
	/// re-bound each time a group is shown.
	/// </summary>
	public class HudController : SceneController<HudController, HudRoot>
	{
		[Inject]
		public HudViewControllerService HudViewControllerService { private get; set; }

		public override IEnumerator Init()
		{
			// The first call builds the groups and controllers before the base init. Later calls
			// skip setup and push current values without animation.
			if (!IsInitialized)
			{
				InitSubControllers();
				return base.Init();
			}
			else
			{
				UpdateResources();
				return Coroutines.Coroutines.Empty();
			}
		}

		private void InitSubControllers()
		{
			// Groups are keyed by their Type, so Display(type) can find a group only if the root
			// lists one of that type.
			this.huds = SceneRoot.Groups.ToDistinctDictionary(@group => @group.Type, @group => @group);
			// Every group starts inactive; Display activates the one it shows.
			this.huds.ForEach(kv => kv.Value.gameObject.SetActive(false));
			// The same seven controller instances are reused for every group; Register passes them
			// to the service again with the new group's views.
			this.controllers = new System.Collections.Generic.Dictionary<Core.ResourceType, HudViewController>
			{
				{ResourceType.Energy, InjectionFactory.Create<EnergyHudViewController>()},
				{ResourceType.Coin, InjectionFactory.Create<CoinsHudViewController>()},
				{ResourceType.Diamond, InjectionFactory.Create<DiamondsHudViewController>()},
				{ResourceType.Stars, InjectionFactory.Create<StarsHudViewController>()},
				{ResourceType.Flower, InjectionFactory.Create<FlowersHudViewController>()},
				{ResourceType.SceneDiscount, InjectionFactory.Create<VideoAdHudViewController>()},
				{ResourceType.Masterybox, InjectionFactory.Create<MasteryboxHudViewController>()},
			};
			foreach (var c in controllers)
			{
				c.Value.Init();
			}
		}

		private void UpdateResources()
		{
			foreach (var c in controllers)
			{
				c.Value.UpdateResource(isAnimated: false);
			}
		}

		public override void Dispose()
		{
			HudViewControllerService.SafeDispose();
			base.Dispose();
		}

		/// <summary>
		/// Sets previous to the old current, even when it is the same group, then swaps. Given a
		/// new group, the old one slides up to Y 180 over 0.2s, is deactivated and has its
		/// controllers disposed. The new group is registered, activated, snapped to 180 and slid
		/// down to 0 over 0.2s. An unknown type throws from the dictionary lookup before any tween
		/// runs.
		/// </summary>
		public Future<object> Display(HudGroupType type)
		{
			var sequence = DOTween.Sequence();

			this.previous = this.current;
			this.current = this.huds[type];
			if (this.previous != null && this.previous != this.current)
			{
				sequence
					.Append(this.previous.RectTransform.DOAnchorPosY(180, 0.2f))
					.AppendCallback(() => { this.previous.gameObject.SetActive(false); })
					.AppendCallback(this.Unregister);
			}
			sequence
				.AppendCallback(this.Register)
				.AppendCallback(() => { this.current.gameObject.SetActive(true); })
				.Append(this.current.RectTransform.DOAnchorPosY(180, 0))
				.Append(this.current.RectTransform.DOAnchorPosY(0, 0.2f));
			return Coroutines.Coroutines.Start(sequence.Await());
		}

		/// <summary>
		/// Re-shows the current group after Hide. Hide slides it out but leaves it active, so
		/// re-registering and sliding back to Y 0 is enough. With no current group the sequence is
		/// empty.
		/// </summary>
		public Future<object> Display()
		{
			var sequence = DOTween.Sequence();
			if (this.current != null)
			{
				sequence.AppendCallback(this.Register).Append(this.current.RectTransform.DOAnchorPosY(0, 0.2f));
			}
			return Coroutines.Coroutines.Start(sequence.Await());
		}

		/// <summary>
		/// Returns an already-empty coroutine when there is no previous group, for example after
		/// Hide(clear: true).
		/// </summary>
		public Future<object> DisplayPrevious()
		{
			if (this.previous != null)
			{
				return Display(this.previous.Type);
			}
			return Coroutines.Coroutines.Start(Coroutines.Coroutines.Empty());
		}

		/// <summary>
		/// Slides the current group up to Y 180 and disposes its controllers without deactivating
		/// it. With clear set, current and previous are reset only after that animation, inside the
		/// sequence.
		/// </summary>
		public Future<object> Hide(bool clear = false)
		{
			var sequence = DOTween.Sequence();
			if (this.current != null)
			{
				sequence
					.Append(this.current.RectTransform.DOAnchorPosY(180, 0.2f))
					.AppendCallback(this.Unregister);
			}
			if (clear)
			{
				sequence.AppendCallback(() =>
				{
					this.current = null;
					this.previous = null;
				});
			}
			return Coroutines.Coroutines.Start(sequence.Await());
		}

		/// <summary>
		/// Returns Undefined when no group is shown or after Hide(clear: true) has run.
		/// </summary>
		public HudGroupType CurrentHudType()
		{
			if (this.current != null)
			{
				return this.current.Type;
			}
			return HudGroupType.Undefined;
		}

		private void Unregister()
		{
			foreach (var c in this.controllers)
			{
				c.Value.SafeDispose();
			}
		}

		/// <summary>
		/// Called from sequence callbacks after current has been assigned. The service disposes any
		/// controller already held for a resource before storing it again, so each shared instance
		/// is disposed and then bound to this group's view.
		/// </summary>
		private void Register()
		{
			this.InitController(ResourceType.Energy, this.current.EnergyHud, this.current.Type);
			this.InitController(ResourceType.Coin, this.current.CoinsHud, this.current.Type);
			this.InitController(ResourceType.Diamond, this.current.DiamondsHud, this.current.Type);
			this.InitController(ResourceType.Stars, this.current.StarsHud, this.current.Type);
			this.InitController(ResourceType.Flower, this.current.FlowersHud, this.current.Type);
			this.InitController(ResourceType.SceneDiscount, this.current.VideoAdHud, this.current.Type);
			this.InitController(ResourceType.Masterybox, this.current.MasteryboxHud, this.current.Type);
		}

		private void InitController(ResourceType resourceType, ResourceHudView view, HudGroupType groupType)
		{
			// Groups without a view for a resource leave that resource's controller unregistered.
			if (view != null)
			{
				var controller = this.controllers[resourceType];
				this.HudViewControllerService.RegisterController(resourceType, controller, view, groupType);
			}
		}

		private System.Collections.Generic.Dictionary<HudGroupType, HudGroup> huds;
		private System.Collections.Generic.Dictionary<ResourceType, HudViewController> controllers;
		private HudGroup previous;
		private HudGroup current;
	}
}
