// A player shown in leaderboards and friend lists: this player (LocalSocialUser) or another (RemoteSocialUser).
using Alsanor.Semver;

namespace Alsanor.Adv5.Services
{
    public interface ISocialUser
    {
        string GetSbsUserId();
        string GetName();
        string GetPictureUrl();
        int GetJuneLevel();
        SemVersion GetClientVersion();
        long GetHighScore(string chapterId, int sceneNumber);
    }
}
