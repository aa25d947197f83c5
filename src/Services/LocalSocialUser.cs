/*
 * Represents the player on this device as an ISocialUser and reads every value live from injected
 * services instead of storing it. Both the social id and the SBS id are the authenticated user id.
 * Name and picture come from the Facebook user while logged in; otherwise they fall back to a
 * localized default name and the URL given to the constructor. Level, client version and
 * highscores come from the scene, flower, client-config and scene-state services, so the injected
 * properties must be set before any getter runs.
 */
using Alsanor.Semver;
using static Alsanor.Services.SBS;

namespace Alsanor.Adv5.Services
{
    public class LocalSocialUser : ISocialUser
    {
        private readonly string pictureUrl;

        public LocalSocialUser(string pictureUrl)
        {
            // This URL is used only as the fallback picture when Facebook is not logged in.
            this.pictureUrl = pictureUrl;
        }

        [Inject] public LocalisationService LocalisationService { private get; set;}
        [Inject] public IFacebookService FacebookService { private get; set;}
        [Inject] public ClientConfigService ClientConfigService { private get; set;}
        [Inject] public SceneConfigService SceneConfigService { private get; set; }
        [Inject] public FlowerStateService FlowerStateService { private get; set; }
        [Inject] public SceneStateService SceneStateService { private get; set; }

        public string GetSocialId ()
        {
            return GetSbsUserId();
        }

        public string GetSbsUserId ()
        {
            return Authentication.GetUserContext ().user_id;
        }

        public string GetName ()
        {
            return FacebookService.IsLoggedIn() ? FacebookService.User.GetName() : LocalisationService.GetText("popup.highscore.playerdefaultname");
        }

        public string GetPictureUrl ()
        {
            return FacebookService.IsLoggedIn() ? FacebookService.User.GetPictureUrl() : pictureUrl;
        }

        public int GetJuneLevel ()
        {
            // The level is the number of scenes unlocked by the player's current maximum flower
            // count.
            return SceneConfigService.GetUnlockedSceneNumber(FlowerStateService.MaxFlowers);
        }

        public SemVersion GetClientVersion ()
        {
            return new SemVersion(ClientConfigService.LocalVersion);
        }

        public long GetHighScore(string chapterId, int sceneNumber)
        {
            var scene = SceneStateService.GetScene(chapterId, sceneNumber);
            // A scene with no saved state gives 0, which SocialFriendsService.IsValidHighscore
            // rejects as no score.
            return scene == null ? 0 : scene.Highscore;
        }
    }
}
