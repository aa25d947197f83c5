// When a hidden-object blocker item is shown, by the scene's progress (clues found, stars).
namespace Alsanor.Adv5.HiddenObject
{
    public enum BlockerVisibility
    {
        Forever,
        Until1st,
        Until2nd,
        OnlyAt1st,
        OnlyAt2nd,
        From1stForever,
        From1stBefore2nd,
        StartUntilBeforeEncountering2nd,
        BeforeEncountering2ndUntilEnd,
        From1stUntil2nd,
        From2ndForever
    }
}
