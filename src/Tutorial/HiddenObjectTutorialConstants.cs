/*
 * Scene ids and the minimum clue count that gate the hidden-object tutorials.
 */
namespace Alsanor.Adv5.Tutorial
{
  public class HiddenObjectTutorialConstants
  {
    public const string PinchToZoomTutorialScene = "001-04";
    public const string HintTutorialScene = "001-05";
    /// <summary>
    /// Compared with &gt;=, so a scene needs at least one clue.
    /// </summary>
    public const int MinumCluesRequired = 1;
  }
}
