/*
 * Root of the dialogue scene, declaring the scene and UI sub-scenes it is made of, with the scene
 * listed first.
 */
using System;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Dialogues
{
	public class DialogueRoot : SceneRoot<DialogueRoot, DialogueController>
	{
		public DialogueRoot()
		{
		}

		override public Type[] GetSubScenes()
		{
			return new Type[] {
				typeof(DialogueSceneRoot),
				typeof(DialogueUIRoot),
			};
		}
	}
}
