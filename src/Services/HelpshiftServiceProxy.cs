/*
 * Receives Helpshift callbacks as string-argument methods on a MonoBehaviour and re-raises them as
 * typed C# events, turning count strings into integers.
 */
using System;
using UnityEngine;

namespace Alsanor.Adv5.Services
{
	public class HelpshiftServiceProxy : MonoBehaviour
	{
		/// <summary>
		/// Backing delegates start as no-ops, so raising them never needs a null check; the events'
		/// add and remove only combine handlers into these fields.
		/// </summary>
		private Action OnHelpshiftSessionEndedListener = () => { };
		private Action<int> OnDidReceiveNotificationCountUpdateListener = (a) => { };
		private Action<int> OnDidReceiveNotificationListener = (a) => { };

		public event Action OnHelpshiftSessionEnded
		{
			add { OnHelpshiftSessionEndedListener += value; }
			remove { OnHelpshiftSessionEndedListener -= value; }
		}

		public event Action<int> OnDidReceiveNotificationCountUpdate
		{
			add { OnDidReceiveNotificationCountUpdateListener += value; }
			remove { OnDidReceiveNotificationCountUpdateListener -= value; }
		}

		public event Action<int> OnDidReceiveNotification
		{
			add { OnDidReceiveNotificationListener += value; }
			remove { OnDidReceiveNotificationListener -= value; }
		}

		/// <summary>
		/// The message argument is ignored.
		/// </summary>
		public void helpshiftSessionEnded(string message)
		{
			OnHelpshiftSessionEndedListener();
		}

		public void didReceiveNotificationCount(string count)
		{
			int notificationCount = Parse(count);
			OnDidReceiveNotificationCountUpdateListener(notificationCount);
		}

		public void didReceiveNotification(string count)
		{
			int notificationCount = Parse(count);
			OnDidReceiveNotificationListener(notificationCount);
		}

		private int Parse(string count)
		{
			// Null or non-numeric input leaves 0: "3" gives 3, "abc" gives 0.
			int notificationCount = 0;
			int.TryParse(count, out notificationCount);
			return notificationCount;
		}
	}
}
