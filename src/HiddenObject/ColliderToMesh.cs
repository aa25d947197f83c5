using UnityEngine;

namespace Alsanor.Adv5.HiddenObject
{
    /// <summary>
    /// Declares no members, so it adds no behaviour of its own to a GameObject.
    /// </summary>
    public class ColliderToMesh : MonoBehaviour
    {
    }
}
