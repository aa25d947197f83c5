/*
 * Downloads a country flag image with Unity's WWW and exposes it as a coroutine enumerator. The
 * enumerator resolves to an OptionalResult that holds the texture on success, or None if the
 * request reports an error. LoadCountyFlag uses the country from LocationStateService as the code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Services
{
    public class FlagService
    {
        private const string UrlFormat = "https://cdn.example/cdn-adv5/external/flags/250px/{0}.png";

        [Inject]
        public LocationStateService LocationStateService { private get; set; }

        [Inject]
        public MetaStateService MetaStateService { private get; set; }

        public IEnumerator<OptionalResult<Texture2D>> LoadCountyFlag()
        {
            var usersCountry = LocationStateService.GetUserCountry();
            return LoadFlag(usersCountry);
        }

        public IEnumerator<OptionalResult<Texture2D>> LoadFlag(string isoCountryCode)
        {
            // The code is lowercased before filling UrlFormat, so "DE" and "de" request the same
            // file.
            var url = string.Format(UrlFormat, isoCountryCode.ToLower());
            var www = new WWW(url);
            return Alsanor.Coroutines.Coroutines.ContinueWith(www, (Func<OptionalResult<Texture2D>>) delegate
            {
                var result = OptionalResult<Texture2D>.None;

                if (string.IsNullOrEmpty(www.error))
                {
                    result = OptionalResult.Create(www.texture);
                }

                // The request is disposed on both the success and the error path, after its
                // texture or error has been read.
                www.Dispose();

                return result;
            });
        }
    }
}
