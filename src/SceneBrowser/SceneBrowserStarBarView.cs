/*
 * Holds a scene's star views, in the index order the star bar controller fills.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.SceneBrowser
{
    public class SceneBrowserStarBarView : MonoBehaviour
    {
        public SceneBrowserStarView[] StarViews;
    }
}
