/*
 * Shows a blocking layer by activating its root on Init and deactivating it on Close. Its
 * back-button handler is empty, so a back press runs no action here.
 */
using System.Collections;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Shared
{
    public class BlockingLayerController : SceneController<BlockingLayerController, BlockingLayerRoot>, IBackButtonHandler
    {
        public override IEnumerator Init()
        {
            SceneRoot.gameObject.SetActive (true);
            return base.Init();
        }

        public void Close()
        {
            SceneRoot.gameObject.SetActive (false);
        }

        public void OnBackButton () {}
    }
}
