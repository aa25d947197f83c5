/*
 * Counts star and mastery boxes held in a StarBoxState set by Init, which must run before any
 * other method. GetAmount, Add and Consume pick a field by BoxType and throw for any other type.
 * The counter methods work on the separate mastery counter.
 */
using System;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class StarBoxStateService
    {
        StarBoxState starBoxState;

        [Inject]
        public StarBoxConfigService StarBoxConfigService { private get; set; }

        public void Init(StarBoxState starBoxState) {
            this.starBoxState = starBoxState;
        }

        public int GetAmount(BoxType type) {
            switch (type) {
            case BoxType.StarBox:
                return starBoxState.StarBoxes;
            case BoxType.MasteryBox:
                return starBoxState.MasteryBoxes;
            default:
                throw new Exception("Could not get box amount of type " + type);
            }
        }

        public void Add(BoxType type, int amount = 1) {
            switch (type) {
            case BoxType.StarBox:
                starBoxState.StarBoxes += amount;
                break;
            case BoxType.MasteryBox:
                starBoxState.MasteryBoxes += amount;
                break;
            default:
                throw new Exception("Could not add boxes with type " + type);
            }
        }

        public void Consume(BoxType type) {
            // Consuming at zero or below does nothing, so Consume never lowers a count below zero.
            // An unknown type throws here from GetAmount before the switch is reached.
            if (GetAmount(type) <= 0) {
                return;
            }
            switch (type) {
            case BoxType.StarBox:
                starBoxState.StarBoxes -= 1;
                break;
            case BoxType.MasteryBox:
                starBoxState.MasteryBoxes -= 1;
                break;
            default:
                throw new Exception("Could not consume boxes with type " + type);
            }
        }

        public void IncreaseCounter() {
            starBoxState.MasteryBoxesCount += 1;
        }

        public bool ShouldDropIsoItem() {
            // True one step before the threshold: with DropIsoItemThreshold 5, counters of 4 and
            // above qualify and a counter of 3 does not.
            return GetMasteryCounter() >= StarBoxConfigService.DropIsoItemThreshold - 1;
        }

        public int GetMasteryCounter() {
            return starBoxState.MasteryBoxesCount;
        }

        public void ResetMasteryCounter() {
            starBoxState.MasteryBoxesCount = 0;
        }

        /// <summary>
        /// Overwrites the counter with any value, unlike IncreaseCounter's step of one.
        /// </summary>
        public void SetMasteryCounter(int count) {
            starBoxState.MasteryBoxesCount = count;
        }
    }
}
