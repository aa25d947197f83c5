/*
 * Holds fixed help-article references, each pairing an id passed to the native SDK with a query
 * fragment appended to the web help address.
 */
namespace Alsanor.Adv5.Services
{
	public static class HelpshiftConstants
	{
		public static class Questions
		{
			/// <summary>
			/// The link starts with "&amp;" because it is appended directly after the base help
			/// address.
			/// </summary>
			public static Question MergeGameState = new Question("2227", 
			                                                     "&s=technical-support&f=what-does-it-mean-to-choose-your-game-save");
		}

		public class Question
		{
			public Question(string id, string link)
			{
				Id = id;
				Link = link;
			}

			public string Id { get; private set; }

			public string Link { get; private set;}
		}
	}
}
