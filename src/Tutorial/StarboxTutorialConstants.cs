/*
 * Id constant for the starbox seasonal set tutorial.
 */
using System;

namespace Alsanor.Adv5.Tutorial
{
  public class StarboxTutorialConstants
  {
    public const String SeasonalSetTutorialId = "tutorial";
  }
}
