/*
 * Brings a loaded game state up to date by running an ordered list of migration steps.
 * MetaState.MigrationVersion counts the steps already applied. Execute runs the remaining steps
 * inside one GameStateService.ManipulateGameState call, then sets the version to the list length.
 * For example, version 10 with 14 steps runs steps 10 to 13.
 */
namespace Alsanor.Adv5
{
    using System.Collections.Generic;
    using Alsanor.Adv5.Services;
    using Core;
    using strange.extensions.injector.api;

    public class MigrateGameStateCommand : ICommand
    {
        private readonly GameState gameState;

        /// <summary>
        /// Each step's position is its version number, so new steps go at the end. Reordering or
        /// removing entries would make stored versions point at different steps.
        /// </summary>
        private readonly List<IMigration> migrations = new List<IMigration>
        {
            new MigrateInitialPhotobookState(),
            new MigrateInitialSubregionIsoItemState(),
            new MigrateLandmarkLighthouseState(),
            new MigrateInitialEnergyDiscountState(),
            new MigrateInitialFacebookState(),
            new MigrateScenesStateForBetterCompression(),
            new MigrateInitialFeedbackState(),
            new MigrateEnergyDiscountReminderState(),
            new MigrateInitialVisitFriendsTutorialState(),
            new MigrateWelcomeOfferSale(),
            new MigrateMessageQueueTimeStampFix(),
            new MigrateIslandRegions(),
            new MigrateInitialStarboxTutorialState(),
            new MigrateInitialHOHintTutorialState(),
        };

        public MigrateGameStateCommand(GameState gameState)
        {
            this.gameState = gameState;
        }

        [Inject]
        public IInjector Injector { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

        [Inject]
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        public int TotalMigrationSteps()
        {
            return migrations.Count;
        }

        public void Execute()
        {
            // A state whose version is above the step count is left alone. When the version equals
            // the count, the loop runs no step.
            if (gameState.MetaState.MigrationVersion > migrations.Count)
            {
                return;
            }

            Migrate();
            UpdateMigrationVersion();
        }

        private void Migrate()
        {
            this.GameStateService.ManipulateGameState(() =>
            {
                for (var index = gameState.MetaState.MigrationVersion; index < migrations.Count; index++)
                {
                    var migration = migrations[index];
                    // Injection comes first because some steps read injected services such as
                    // RegionConfigService.
                    Injector.Inject(migration);
                    // Each step is named in a breadcrumb before it runs, so an error report shows
                    // which migration was active.
                    ErrorAnalyticsService.AddBreadcrumb(string.Format("migrate using: {0}", migration.GetType()));
                    migration.Migrate(gameState);
                }
            });
        }

        private void UpdateMigrationVersion()
        {
            gameState.MetaState.MigrationVersion = migrations.Count;
        }

        public void ReplaceWithMockMigrations(List<IMigration> mockMigrations)
        {
        }
    }
}
