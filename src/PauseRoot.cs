/*
 * Holds the pause screen's UI references: the title, the labels, the resume and quit buttons, and
 * the music and effects sliders. PauseController fills them with text, hooks listeners to them and
 * reads volumes through them, and the type parameters pair this root with its controller.
 */
using TMPro;
using Alsanor.Adv5.Core;
using Button = UnityEngine.UI.Button;
using Slider = UnityEngine.UI.Slider;

namespace Alsanor.Adv5
{
	public class PauseRoot<TSceneRoot, TSceneController> : SceneRoot<TSceneRoot, TSceneController>
		where TSceneRoot : SceneRoot<TSceneRoot, TSceneController>
		where TSceneController : SceneController<TSceneController, TSceneRoot>
	{
		public TextMeshProUGUI TitleText;
		public Button ResumeButton;
		public TextMeshProUGUI ResumeButtonText;
		public Button QuitButton;
		public TextMeshProUGUI QuitButtonText;
		public TextMeshProUGUI MusicLabel;
		public TextMeshProUGUI SfxLabel;
		public Slider MusicSlider;
		public Slider SFXSlider;
	}
}
