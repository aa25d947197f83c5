// The two kinds of reward boxes. Starter/Mastered are the older names of the same boxes (dev commands use them).
namespace Alsanor.Adv5.Services
{
    public enum BoxType
    {
        StarBox,
        MasteryBox,
        Starter = StarBox,
        Mastered = MasteryBox
    }
}
