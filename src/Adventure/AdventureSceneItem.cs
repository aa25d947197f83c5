/*
 * Adventure-specific SceneItem type with no members of its own.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class AdventureSceneItem : SceneItem
    {
    }
}
