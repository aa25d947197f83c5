using Alsanor.Adv5.Core;

// ReSharper disable all

namespace Alsanor.Adv5.HiddenObject
{
    /// <summary>
    /// Has no members of its own; HiddenObjectItemFilter treats every instance as a protector that
    /// hides items touching and behind it.
    /// </summary>
    public class HiddenObjectClueItem  : SceneItem
    {
    }
}
