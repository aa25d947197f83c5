/*
 * Formats the current user's id by putting a hyphen after every four characters, except at the
 * end.
 */
using System.Text.RegularExpressions;
using static Alsanor.Services.SBS;

namespace Alsanor.Adv5.Core
{
	public static class SBSUtil
	{
		public static string FormattedUserId()
		{
			var userId = Authentication.GetUserContext().user_id;
			// Example: "ABCDEFGHIJ" becomes "ABCD-EFGH-IJ", and "ABCDEFGH" becomes "ABCD-EFGH"
			// with no trailing hyphen.
			return Regex.Replace(userId, ".{4}(?!$)", "$0-");
		}
	}
}
