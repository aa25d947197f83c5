// A new player boots, starts on the login screen and lands in the funnel tutorial: its captions show and a tap on
// the screen moves them on.
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;
using TMPro;
using Xunit;
using Assert = Xunit.Assert;

namespace Alsanor.Adv5.Tests
{
    public class FunnelTests
    {
        [Fact]
        public void NewPlayerLandsInTheFunnelCaptions()
        {
            Game.Boot();
            Assert.NotNull(Game.Find("StartButton"));

            Game.Click("StartButton", 5f);

            var tutorial = StartBehaviour.Binder.GetInstance<TutorialStateService>();
            var scenes = StartBehaviour.Binder.GetInstance<SceneLoader>();
            Assert.True(tutorial.IsInTutorial());
            Assert.Equal(FunnelConstants.StartStep, tutorial.GetCurrentStep());
            Assert.True(scenes.HasRootLoaded(typeof(FunnelCaptionsRoot)));
            Assert.Null(Game.Find("Error"));
            Assert.Equal("A storm is coming...", Caption());

            Game.Click("TouchBlocker");
            Assert.Equal("Who are the people in the picture?", Caption());
            Assert.Equal(1, scenes.GetLoadedController<FunnelCaptionsController>().CurrentCaptionIndex);
        }

        private static string Caption()
        {
            return Game.Find("FunnelCaptionText").GetComponent<TextMeshProUGUI>().text;
        }
    }
}
