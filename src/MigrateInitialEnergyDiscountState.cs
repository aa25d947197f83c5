/*
 * Sets the energy-discount funnel to None unconditionally; the reminder migration runs later and
 * leaves None unchanged.
 */
namespace Alsanor.Adv5
{
    using Services;
    using Adv5.Tutorial;

    public class MigrateInitialEnergyDiscountState : IMigration
    {
        public MigrateInitialEnergyDiscountState()
        {
        }

        public void Migrate(GameState gameState)
        {
            gameState.UserState.Tutorial.EnergyDiscountState = FunnelEnergyDiscountState.None;
        }
    }
}
