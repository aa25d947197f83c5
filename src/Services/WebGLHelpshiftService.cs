/*
 * Browser version of IHelpshiftService, where each display method opens the hosted help site in a
 * window with the current language appended as the l parameter, and notification features do
 * nothing.
 */
using System;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
	public class WebGLHelpshiftService : IDisposable, IHelpshiftService
	{
		private const string HelpshiftUrl = "https://alsanor.helpshift.com/a/june-s-journey/?p=web";
		private const string HelpshiftContactUrl = "https://alsanor.helpshift.com/a/june-s-journey/?p=web&contact=1";

		public event Action<int> OnDidReceiveNewNotification;

		[Inject] public LocalisationService LocalisationService { private get; set; }

		public void Init()
		{
		}

		public void Dispose()
		{
			// Replaces all subscribers with a no-op; the event itself is never raised here.
			OnDidReceiveNewNotification = (a) => {  };
		}

		public void DisplayFAQ()
		{
			string url = string.Format("{0}&l={1}", HelpshiftUrl, LocalisationService.CurrentLanguage.ToHelpshiftCode());
			UrlUtil.OpenWindow(url);
		}

		public void DisplaySingleFAQ(HelpshiftConstants.Question question)
		{
			// The question's Link fragment goes between the base address and the language
			// parameter.
			string url = string.Format("{0}{1}&l={2}",
				HelpshiftUrl, question.Link,
				LocalisationService.CurrentLanguage.ToHelpshiftCode());
			UrlUtil.OpenWindow(url);
		}

		public void DisplayConversation()
		{
			string url = string.Format("{0}&l={1}", HelpshiftContactUrl, LocalisationService.CurrentLanguage.ToHelpshiftCode());
			UrlUtil.OpenWindow(url);
		}

		public void RequestNotificationCountUpdate()
		{
		}
	}
}
