/*
 * Scene root type that pairs the blocking layer scene with its controller.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Shared
{
    public class BlockingLayerRoot : SceneRoot<BlockingLayerRoot, BlockingLayerController>
    {
    }
}
