/*
 * Holds at most one registered HUD view controller per resource type and fans calls out to all of
 * them. Registering a type that is already present disposes the stored controller, removes it,
 * then stores the new one and tells it its view and group. Dispose disposes every stored
 * controller and starts a fresh empty map, so the service can be registered into again. Update,
 * prevent and continue calls reach only controllers registered at that moment.
 */
using System;
using System.Collections.Generic;

namespace Alsanor.Adv5.Hud
{
	public class HudViewControllerService : IDisposable
	{
		private readonly NLog.Log Log = NLog.Log.Logger<HudViewControllerService>();

		private System.Collections.Generic.Dictionary<Core.ResourceType, IHudViewController> controllers =
			new System.Collections.Generic.Dictionary<Core.ResourceType, IHudViewController>();

		public void RegisterController(Core.ResourceType resourceType, IHudViewController controller, ResourceHudView view,
			HudGroupType groupType)
		{
			if (controllers.ContainsKey(resourceType))
			{
				var oldController = GetController(resourceType);
				oldController.Dispose();
				controllers.Remove(resourceType);
			}
			controllers.Add(resourceType, controller);
			controller.OnRegistered(view, groupType);
		}

		public void Dispose()
		{
			foreach (var controller in controllers)
			{
				controller.Value.Dispose();
			}

			controllers = new System.Collections.Generic.Dictionary<Core.ResourceType, IHudViewController>();
		}

		public IHudViewController GetController(Core.ResourceType type)
		{
			// Asserts that the type is registered before indexing, so a missing type fails with
			// this message rather than the dictionary's.
			Core.Assert.That(controllers.ContainsKey(type), $"No IHUDViewController registered for {type}");
			return controllers[type];
		}

		public void UpdateAllResources(bool isAnimated = true)
		{
			Log.Debug("update all resources");
			foreach (var controller in controllers)
			{
				controller.Value.UpdateResource(isAnimated);
			}
		}

		public void PreventUpdates()
		{
			Log.Debug("prevent updates");
			foreach (var controller in controllers)
			{
				controller.Value.PreventUpdate();
			}
		}

		public void ContinueUpdates()
		{
			Log.Debug("continue updates");
			foreach (var controller in controllers)
			{
				controller.Value.ContinueUpdate();
			}
		}
	}
}
