/*
 * Looks up the player's location over HTTP through the networking object given to Init, which must
 * run before RequestLocation.
 */
namespace Alsanor.Adv5.Services
{
    using System.Collections.Generic;
    using System.Net;
    using Coroutines;
    using UnityEngine;
    using Alsanor.Services.Core.Network;
    using Alsanor.Services.Core.Network.Unity;

    public class LocationService
    {
        private ISbsNetworking networking;

        public LocationService()
        {
        }

        public void Init(ISbsNetworking networking)
        {
            this.networking = networking;
        }

        public virtual IEnumerator<OptionalResult<LocationResponse>> RequestLocation()
        {
            // Builds a GET request with a 6 second timeout.
            var request = new SbsRequest
            {
                TimeoutInSeconds = 6,
                Method = HttpMethod.GET,
                Host = "geoiplookup.example",
                Path = string.Empty,
                SendAsBytes = true,
            };

            var result = networking.Send(request)
                .ContinueWith(response =>
                {
                    // Only a 200 response with a non-empty body is parsed; any other response
                    // gives None.
                    if (response.StatusCode == HttpStatusCode.OK && !string.IsNullOrEmpty(response.BodyString))
                    {
                        var locationResponse = JsonUtility.FromJson<LocationResponse>(response.BodyString);
                        // A response without a country code counts as no result.
                        if (string.IsNullOrEmpty(locationResponse.CountryCode))
                        {
                            return OptionalResult.None;
                        }

                        return OptionalResult.Create(locationResponse);
                    }

                    return OptionalResult.None;
                });

            // Any exception from sending or parsing also becomes None, so callers never receive a
            // failure.
            return result.Catch(exception => OptionalResult.None);
        }
    }
}
