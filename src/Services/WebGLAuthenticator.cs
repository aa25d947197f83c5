/*
 * Authenticates a WebGL build in two steps. First it registers the player with an HTTPS GET built
 * from landing page data, which the injected Facebook service reads. It then runs SBS
 * authentication and the inherited Validate. The request carries the game id in an X-SBS-ID header
 * and puts the user id and access token in the path. An OK response is parsed into credentials,
 * which are saved before Authenticate is called with argument 22. Any other status throws with the
 * status code and body text.
 */
namespace Alsanor.Adv5.Services
{
    using System;
    using Alsanor.Adv5.Core;
    using Alsanor.Services.Api;
    using Alsanor.Services.Authentication;
    using Alsanor.Services.Core;
    using Alsanor.Services.Core.Network;
    using static Alsanor.Coroutines.Coroutines;

    public class WebGLAuthenticator : SBSAuthenticator
    {
        private readonly NLog.Log Log = NLog.Log.Logger<WebGLAuthenticator>();

        [Inject]
        public IWebGLFacebookService FacebookService { protected get; set; }

        public override System.Collections.IEnumerator Authenticate()
        {
            var analyticServices = ErrorAnalyticsService;

            analyticServices.AddBreadcrumb("authenticate");

            LandingPageConfig webgl = this.FacebookService.ReadAuthData();
            var sbsId = AppEnvironment.GetCurrent().SBSGameId;
            Alsanor.Services.SBS.Init(sbsId, true, this.ClientConfigService.GetConfigVersion());

            var request = this.CreateAuthenticateWebGLRequest(sbsId, webgl);

            return Alsanor.Services.SBS.Networking.Send(request)
                .ContinueWith((SbsResponse response) => this.HandleAuthenticationResponse(response));
        }

        private System.Collections.IEnumerator HandleAuthenticationResponse(SbsResponse response)
        {
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var credentials = response.ParseBody<SbsCredentialsWebGL>();

                Log.Info("Authenticated User: {0} isNew: {1}", credentials.user_id, credentials.new_user);

                Alsanor.Services.SBS.Authentication.CredentialsStorage.SaveCredentials(credentials);

                return Alsanor.Services.SBS.Authentication.Authenticate(22)
                    .ContinueWith(success => Validate(success));
            }

            throw new Exception(string.Format("Could not authenticate with sbs:  status - {0}, error: {1}", response.StatusCode, response.BodyString));
        }

        private SbsRequest CreateAuthenticateWebGLRequest(string sbsId, LandingPageConfig authData)
        {
            // With user id "42" and token "abc", the path is /register/42?access_token=abc, built
            // by string.Format with the values inserted as given.
            var request = new SbsRequest
            {
                Method = HttpMethod.GET,
                Host = authData.Host,
                Protocol = "https",
                Headers = new System.Collections.Generic.Dictionary<string, string> {
                        { "X-SBS-ID", sbsId }
                    },
                Path = string.Format("/register/{0}?access_token={1}", authData.UserId, authData.AccessToken)
            };

            return request;
        }

        /// <summary>
        /// Extends the base credentials with new_user, which the response parser fills and the log
        /// line reports.
        /// </summary>
        internal class SbsCredentialsWebGL : SbsCredentials
        {
            public bool new_user { get; set; }
        }
    }
}
