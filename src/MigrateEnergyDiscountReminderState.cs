/*
 * Moves a player's energy-discount funnel to HasSeenTutorial when the funnel is past None and
 * NewSession and no scene discount time is stored.
 */
namespace Alsanor.Adv5
{
    using Services;
    using System;
    using Adv5.Tutorial;

    public class MigrateEnergyDiscountReminderState : IMigration
    {
        public MigrateEnergyDiscountReminderState()
        {
        }

        public void Migrate(GameState gameState)
        {
            // States None and NewSession are left as they are.
            if (gameState.UserState.Tutorial.EnergyDiscountState == FunnelEnergyDiscountState.None ||
                gameState.UserState.Tutorial.EnergyDiscountState == FunnelEnergyDiscountState.NewSession)
            {
                return;
            }

            // SceneDiscount still equal to DateTime.MinValue means it was never set; any other
            // time leaves the funnel state unchanged.
            var hasDoneDiscountAtFirst = gameState.UserState.EnergyState.SceneDiscount == DateTime.MinValue;
            if (hasDoneDiscountAtFirst)
            {
                gameState.UserState.Tutorial.EnergyDiscountState = FunnelEnergyDiscountState.HasSeenTutorial;
            }
        }
    }
}
