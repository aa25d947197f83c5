/*
 * Builds the WebGL config service from the current environment's game id and public key, the
 * Facebook user id, and WebGL-specific storage, validation and merge strategy.
 */
using Alsanor.Coroutines;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class WebGLConfigService : SbsConfigService
    {
        [Inject]
        public IFacebookService FacebookService { private get; set; }

        public WebGLConfigService ()
        {
        }

        protected override Alsanor.Services.ConfigServiceV2.ISbsConfigService CreateService ()
        {
            AppEnvironment environment = AppEnvironment.GetCurrent ();
            string gameId = environment.SBSGameId;
            // The patch number is zeroed, so client 1.4.7 asks for configs of version "1.4.0".
            string version = ClientConfigService.GetConfigVersion ();
            return new Alsanor.Services.ConfigServiceV2.SbsConfigService (Alsanor.Services.SBS.Networking, gameId, FacebookService.FacebookId (), version, environment.SBSPublicKey, new WebGLSbsConfigStorage (), new WebGLSbsConfigValidation (), new WebGLSbsConfigMergeStrategy ());
        }
    }
}
