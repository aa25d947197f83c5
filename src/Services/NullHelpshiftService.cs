using System;
using NLog;

namespace Alsanor.Adv5.Services
{
	public class NullHelpshiftService : IDisposable, IHelpshiftService
	{
		private readonly Log Log = Log.Logger<NullHelpshiftService>();

		public event Action<int> OnDidReceiveNewNotification;

		public void Init()
		{
		}

		public void Dispose()
		{
			// Replaces all subscribers with a single no-op handler.
			OnDidReceiveNewNotification = (a) => {  };
		}

		public void DisplayFAQ()
		{
			Log.Info("DisplayFAQ");
		}

		public void DisplaySingleFAQ(HelpshiftConstants.Question question)
		{
			Log.Info("DisplayFAQ: " + question.Id);
		}

		public void DisplayConversation()
		{
			Log.Info("DisyplayConversation");
		}

		public void RequestNotificationCountUpdate()
		{
		}
	}
}
