// State of a star box card in the star box popup. A card is set Idle (showing its back) until it is flipped;
// the popup's "collect all" flips the cards still showing their back (CardBack), which is that same state.
namespace Alsanor.Adv5.Island
{
    public enum StarBoxCardState
    {
        Idle,
        IsFlipping,
        Flipped,
        CardBack = Idle
    }
}
