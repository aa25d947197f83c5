// Where the arrow of a funnel speech bubble points; None shows the bubble without arrow.
namespace Alsanor.Adv5.Tutorial
{
    public enum SpeechBubbleArrowPosition
    {
        None,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
}
