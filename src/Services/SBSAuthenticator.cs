/*
 * Authenticates the player with SBS. It records a breadcrumb, initializes SBS with the current
 * environment's game id and the config version, then attempts authentication with timeout argument
 * 5. A networking failure gets one retry with 10. Any other exception, or a failed retry, is
 * wrapped by HandleException. A false result throws, and on success the user context's ids go to
 * the error analytics and tracking services. Virtual and protected members let WebGLAuthenticator
 * reuse Validate and the injected services.
 */
namespace Alsanor.Adv5.Services
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Alsanor.Adv5.Core;
    using Alsanor.Services.Authentication;
    using Alsanor.Services.Core.Exceptions;
    using static Alsanor.Coroutines.Coroutines;

    public class SBSAuthenticator : IAuthenticator
    {
        private readonly NLog.Log Log = NLog.Log.Logger<SBSAuthenticator>();

        [Inject]
        public virtual IErrorAnalyticsService ErrorAnalyticsService { protected get; set; }

        [Inject]
        public virtual ClientConfigService ClientConfigService { protected get; set; }

        [Inject]
        public virtual ITrackingService TrackingService { protected get; set; }

        public virtual IEnumerator Authenticate()
        {
            ErrorAnalyticsService.AddBreadcrumb("authenticate");

            Alsanor.Services.SBS.Init(Alsanor.Adv5.Core.AppEnvironment.GetCurrent().SBSGameId, true, ClientConfigService.GetConfigVersion());
            // The order of the two Catch calls matters. The first sees only failures of the first
            // attempt. The second catches whatever the retry, or the rethrow in CatchAndRetry,
            // raises.
            return this
                .AttemptAuthentication(5)
                .Catch(exception => CatchAndRetry(exception, "2/2", 10))
                .Catch(exception => HandleException(exception))
                .ContinueWith(result => Validate(result));
        }

        protected IEnumerator Validate(bool result)
        {
            if (!result)
            {
                throw new Exception("Could not authenticate SBS user");
            }

            // Read only after a true result. Its device and user ids are handed first to error
            // analytics, then to tracking.
            var userContext = Alsanor.Services.SBS.Authentication.GetUserContext();

            return Yield(result)
                .ContinueWith(() => UpdateErrorAnalytics(userContext))
                .ContinueWith(() => UpdateTracking(userContext));
        }

        private IEnumerator<bool> AttemptAuthentication(int timeout)
        {
            return Alsanor.Services.SBS.Authentication.Authenticate(timeout);
        }

        private void UpdateErrorAnalytics(UserContext userContext)
        {
            ErrorAnalyticsService.UpdateUserInfo(userContext.device_id, userContext.user_id);
        }

        private void UpdateTracking(UserContext userContext)
        {
            TrackingService.UpdateUserInfo(userContext.user_id);
        }

        /// <summary>
        /// retryCount is only text for the log and breadcrumb, such as "2/2", and does not limit
        /// retries.
        /// </summary>
        private IEnumerator<bool> CatchAndRetry(Exception exception, string retryCount, int timeout)
        {
            if (exception is SbsNetworkingRequestFailedException)
            {
                    var logMessage = string.Format("timeout while authenticating, retry {0}", retryCount);
                Log.Debug(logMessage);
                ErrorAnalyticsService.AddBreadcrumb(logMessage);
                return this.AttemptAuthentication(timeout);
            }

            // Non-network exceptions are rethrown so the next Catch in Authenticate wraps them.
            throw exception;
        }

        /// <summary>
        /// Never returns normally. Network failures become CustomNetworkException and everything
        /// else CustomException, each wrapping the original exception.
        /// </summary>
        private IEnumerator<bool> HandleException(Exception exception)
        {
            if (exception is SbsNetworkingRequestFailedException)
            {
                throw new CustomNetworkException(exception);
            }

            throw new CustomException(exception);
        }
    }
}
