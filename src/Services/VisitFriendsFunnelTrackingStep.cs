namespace Alsanor.Adv5.Services
{
    // The steps of the visit-friends funnel, in the order of VisitFriendsFunnelStepExtensions' table.
    public enum VisitFriendsFunnelTrackingStep
    {
        ClearShrub,
        TapOnBoat,
        VisitJack,
        PlaceShrub
    }
}
