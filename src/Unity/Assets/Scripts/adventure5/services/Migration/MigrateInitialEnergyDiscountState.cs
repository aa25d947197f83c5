namespace Alsanor.Adv5
{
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
