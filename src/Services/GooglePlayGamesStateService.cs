/*
 * Wraps a GooglePlayGamesState given at construction: Connect and Disconnect set its authenticated
 * flag and IsConnected reads it, so a state with its default value reports connected.
 */
namespace Alsanor.Adv5.Services
{
    public class GooglePlayGamesStateService
    {
        private GooglePlayGamesState state;

        public GooglePlayGamesStateService(GooglePlayGamesState state){
            this.state = state;
        }

        public void Connect(){
            state.IsAchievementServiceAuthenticated = true;
        }

        public void Disconnect(){
            state.IsAchievementServiceAuthenticated = false;
        }

        public bool IsConnected(){
            return state.IsAchievementServiceAuthenticated;
        }
    }
}
