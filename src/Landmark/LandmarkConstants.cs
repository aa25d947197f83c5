/*
 * Holds the shared values for landmarks: the landmark iso item ids, the landmark character id and
 * the format strings for landmark text keys.
 */
namespace Alsanor.Adv5.Landmark
{
	public static class LandmarkConstants
	{
		public static int BarsPerDot = 2;
		public static readonly string[] LandmarkIsoItemIds = new string[] { "50" };
		public static readonly string LandmarkCharacterId = "mr_talbot";
		public static readonly string SequenceBark = "landmark.{0}.seq.{1}_{2}";
		public static readonly string SpecificBark = "landmark.{0}.bark.{1}_{2}";
		public static readonly string RandomBark = "landmark.{0}_{1}";
		/// <summary>
		/// ShowLandmarkDialogueCommand fills this with the item id and the level, giving
		/// "landmark.50-level-2." for item 50 at level 2. The trailing dot keeps level 2 from
		/// matching level 20 keys.
		/// </summary>
		public static readonly string DialogueLineLayout = "landmark.{0}-level-{1}.";
		public static readonly string DotText = "landmark.{0}.dot.{1}";
	}
}
