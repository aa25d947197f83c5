/*
 * Registers the Facebook store with Unity IAP only when running as a WebGL player; the store is
 * built by the injection factory so that its dependencies get set.
 */
using UnityEngine;
using UnityEngine.Purchasing.Extension;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
	public class FacebookPurchasingModule : AbstractPurchasingModule
	{
		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		public override void Configure()
		{
			if (Application.platform == RuntimePlatform.WebGLPlayer)
			{
				var store = InjectionFactory.Create<FacebookStore>();
				RegisterStore("FacebookStore", store);
			}
		}
	}
}
