/*
 * Keeps the player's published profile in step with the game state. The first Update loads the
 * stored profile for the signed-in user and caches it, then fills it from the game state and the
 * injected services and saves it. Later calls reuse the cached copy. Every failure is swallowed,
 * and if the first load fails the cache stays null, so the next Update tries to load again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using Alsanor.Services;


namespace Alsanor.Adv5.Services
{
    public class ProfileStateService
    {
        private readonly ProfilePersistenceStore persistenceStore;
        /// <summary>
        /// This stays null until the first successful load, and UpdateAndSave relies on it being
        /// set.
        /// </summary>
        private ProfileState profileState;
        
        public ProfileStateService()
        {
            persistenceStore = new ProfilePersistenceStore();
        }

        [Inject]
        public SceneStateService SceneStateService { private get; set; }
        
        [Inject]
        public SceneConfigService SceneConfigService { private get; set; }
        
        [Inject]
        public LocalisationService LocalisationService { private get; set; }
        
        [Inject]
        public ClientConfigService ClientConfigService { private get; set; }
        
        public void Update(GameState gameState)
        {
            if (profileState == null)
            {
                var userId = SBS.Authentication.GetUserContext().user_id;
                // The save runs only after the loaded state is stored in the field, which
                // UpdateAndSave reads.
                Coroutines.Coroutines.Start(persistenceStore.LoadProfileState(userId)
                    .ContinueWith(state => profileState = state)
                    .ContinueWith(() => UpdateAndSave(gameState))
                    .Catch(exception => { }));
            }
            else
            {
                Coroutines.Coroutines.Start(UpdateAndSave(gameState)
                    .Catch(exception => { }));
            }
        }
        
        public IEnumerator<ProfileStatesResponse.Profile[]> LoadProfiles(string[] facebookUserIds, string[] sbsUserIds)
        {
            return persistenceStore.LoadProfiles(facebookUserIds, sbsUserIds);
        }

        /// <summary>
        /// This is not an iterator, so the fields are set as soon as it is called and only the save
        /// is deferred to the returned enumerator.
        /// </summary>
        IEnumerator UpdateAndSave(GameState gameState)
        {
            profileState.UserCreated = gameState.MetaState.UserCreated;
            profileState.LastModified = gameState.MetaState.LastModified;
            profileState.Stars = SceneStateService.TotalStars;
            // JuneLevel is derived from the maximum flower count through the scene config, not
            // copied from the state.
            profileState.JuneLevel = SceneConfigService.GetUnlockedSceneNumber(gameState.UserState.FlowerState.MaxFlowers);
            profileState.Language = LocalisationService.CurrentLanguage.ToIsoCode();
            profileState.Version = ClientConfigService.LocalVersion.ToString();
            profileState.AccomplishmentsState = gameState.UserState.AccomplishmentsState;

            return persistenceStore.SaveProfileState(profileState);
        }
    }
}
