/*
 * Runs the font test screen: Init hooks the quit button and shows the scene root before base
 * initialisation, and quitting only hides the root again without loading another scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Testing
{
    public class FontTestController : SceneController<FontTestController, FontTestRoot>
    {
        public override IEnumerator Init()
        {
            AddListeners();
            SceneRoot.gameObject.SetActive(true);
            
            return base.Init();
        }

        private void AddListeners()
        {
            SceneRoot.QuitButton.onClick.AddListener(OnQuitButton);
        }

        private void OnQuitButton()
        {
            SceneRoot.gameObject.SetActive(false);
        }
    }
}
