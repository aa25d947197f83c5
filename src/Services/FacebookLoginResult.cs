/*
 * Carries a Facebook login outcome (success, error or cancelled) together with the raw result text
 * as payload.
 */
namespace Alsanor.Adv5.Services
{
	public class FacebookLoginResult
	{
		public enum ResultType
		{
			Success,
			Error,
			Cancelled
		}

		public FacebookLoginResult(ResultType type, string payload)
		{
			Type = type;
			Payload = payload;
		}

		public ResultType Type { get; private set; }
		public string Payload { get; private set; }
	}
}
