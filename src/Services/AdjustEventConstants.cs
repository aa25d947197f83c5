/*
 * Read-only event tokens held as static strings, one for a completed funnel and one for a
 * purchase.
 */
namespace Alsanor.Adv5.Services
{
    public static class AdjustEventConstants
    {
        public static readonly string FunnelCompleted = "YOUR_ADJUST_EVENT_TOKEN_FUNNEL_COMPLETED";
        public static readonly string Purchase = "YOUR_ADJUST_EVENT_TOKEN_PURCHASE";
    }
}
