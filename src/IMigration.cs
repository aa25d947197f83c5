namespace Alsanor.Adv5
{
    using Services;

    // One step that brings a saved game state up to date; MigrateGameStateCommand runs them in order.
    public interface IMigration
    {
        void Migrate(GameState gameState);
    }
}
