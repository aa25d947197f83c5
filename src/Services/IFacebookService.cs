// Facebook login, friends and event tracking as the game uses them (FacebookService, WebGLFacebookService).
using System.Collections;
using System.Collections.Generic;

namespace Alsanor.Adv5.Services
{
    public interface IFacebookService
    {
        FacebookUser User { get; }
        FacebookFriends FacebookFriends { get; }
        IEnumerator Init();
        IEnumerator<FacebookLoginResult> Login();
        void Logout();
        bool IsLoggedIn();
        bool IsWebGL();
        string FacebookId();
        IEnumerator<bool> HasValidAccessToken();
        IEnumerator<List<FacebookUser>> LoadFacebookFriends(string pageToken = null);
        void Track(string eventName);
        void TrackPurchase(float amount, string currencyCode);
    }
}
