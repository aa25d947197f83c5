/*
 * Keeps the stored location fresh and answers country and coordinate queries from it. Init stores
 * the LocationState. When the last lookup is at least a day old, Init also starts a new lookup,
 * and a successful result is written back through GameStateService.Save.
 */
namespace Alsanor.Adv5.Services
{
    using System;
    using Core;
    using Alsanor.Coroutines;
    using Alsanor.Services;

    public class LocationStateService
    {
        private const string DefaultLocation = "US";
        private LocationState state;

        public LocationStateService()
        {
        }

        [Inject]
        public IScheduler Scheduler { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

        [Inject]
        public LocationService LocationService { private get; set; }

        public void Init(LocationState state)
        {
            this.state = state;
            // LastRequested starts at DateTime.MinValue, so the first Init always requests. It
            // changes only on success, so a failed lookup is retried on the next Init.
            if (Scheduler.UtcNow - state.LastRequested >= TimeSpan.FromDays(1))
            {
                LocationService.Init(SBS.Networking);

                LocationService.RequestLocation()
                    .ContinueWith(optional => { UpdateState(optional); })
                    .StartAndCatch();
            }
        }

        public string GetUserCountry()
        {
            // Falls back to "US" until a country has been stored.
            return state.Country.IsNullOrEmpty()
                ? DefaultLocation
                : state.Country;
        }

        /// <summary>
        /// Returns the stored value even before any lookup, when it is still 99999.
        /// </summary>
        public double Latitude()
        {
            return state.Latitude;
        }

        public double Longitude()
        {
            return state.Longitude;
        }

        private void UpdateState(OptionalResult<LocationResponse> optional)
        {
            if (optional.HasValue)
            {
                // All four fields, LastRequested included, change inside one Save call.
                GameStateService.Save(() =>
                {
                    var value = optional.Value;
                    state.Country = value.CountryCode;
                    state.Latitude = value.Latitude;
                    state.Longitude = value.Longitude;
                    state.LastRequested = Scheduler.UtcNow;
                });
            }
        }
    }
}
