// Which action a highlighted landmark sequence bar points at.
namespace Alsanor.Adv5.Landmark
{
    public enum SequenceHighlightType
    {
        None,
        Renovate,
        VideoAd
    }
}
