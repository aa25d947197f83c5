/*
 * Fills a LocalisationTestCard's title and makes its button run an action.
 */
using System;
using TMPro;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Testing
{
    public class LocalisationTestCardController
    {
        public void Init(LocalisationTestCard view, string title,
            Func<System.Collections.IEnumerator> buttonAction)
        {
            view.TitleText.text = title;
            // buttonAction is invoked on every click to get a fresh coroutine, which StartAndCatch
            // then starts.
            view.Button.onClick.AddListener(() => buttonAction.Invoke().StartAndCatch());
        }
    }
}
