/*
 * Grants the requested number of character cards in batches. Each batch picks one photo and adds
 * to it as many cards as the photobook allows to drop at once, and batches repeat until the amount
 * is used up or nothing more can drop.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Alsanor.Adv5.Services
{
    public class AddCharacterCardsCommand : AdminToolCommand
    {
        [JsonProperty("amount")]
        public int Amount = 0;

        [Inject]
        [JsonIgnore]
        public PhotobookStateService PhotobookStateService { get; set; }

        protected override void DoExecute()
        {
            Log.Info("Apply command {0} : {1}", Name, Uuid);
            int dropCards = Amount;
            int loopCount = Mathf.Min(PhotobookStateService.GetMaximumDroppingCards(), dropCards);

            // Fails only when the amount is positive but nothing can drop at all. A zero Amount
            // gives a loopCount of zero, so the loop never runs.
            if (loopCount == 0 && Amount > 0)
            {
                throw new System.Exception("No available photos for character cards.");
            }

            while (loopCount > 0)
            {
                PhotoConfig photoConfig = PhotobookStateService.PickPhotoConfig();

                for (int i = 0; i < loopCount; i++)
                {
                    PhotobookStateService.IncreaseCards(photoConfig);
                }

                // Example: an Amount of 5 with a maximum of 3 gives 3 cards to the first photo,
                // and the next batch is then min(new maximum, 2).
                dropCards -= loopCount;
                loopCount = Mathf.Min(PhotobookStateService.GetMaximumDroppingCards(), dropCards);
            }
        }        
    }
}
