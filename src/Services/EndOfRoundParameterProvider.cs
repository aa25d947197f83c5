/*
 * Acts as the "eor" custom provider. Prepare keeps the caller's LSource, AddParametersTo adds it
 * together with the current RoundId, and Dispose clears it after each send.
 */
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Tracking.Parameters;

namespace Alsanor.Adv5.Services
{
    public class EndOfRoundParameterProvider : IParameterProvider, IPrepareParameterProvider, IDisposable
    {
        [Inject]
        public TrackingSession TrackingSession { private get; set; }
        
        string sourceScreen;

        public EndOfRoundParameterProvider()
        {
            
        }

        public void Prepare(Dictionary<string, object> data)
        {
            // LSource must be present with a non-null value, or the indexer or ToString throws.
            sourceScreen = data[TrackingKeys.LSource].ToString();
        }

        public void AddParametersTo(Dictionary<string, object> data)
        {
            if (!sourceScreen.IsNullOrEmpty())
            {
                // TryAdd keeps an LSource the caller already put in data; RoundId below is always
                // overwritten.
                data.TryAdd(TrackingKeys.LSource, sourceScreen);
            }
            data[TrackingKeys.RoundId] = TrackingSession.RoundId;
        }

        public void Dispose() 
        {
            sourceScreen = null;
        }
    }
}
