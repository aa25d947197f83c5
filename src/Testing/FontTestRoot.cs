/*
 * Exposes the quit button that FontTestController hooks to hide this root.
 */
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Testing
{
    public class FontTestRoot : SceneRoot<FontTestRoot, FontTestController>
    {
        public Button QuitButton;
    }
}
