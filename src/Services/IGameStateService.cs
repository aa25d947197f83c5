// The game's saved-state service as its users see it (GameStateService implements it): load, change and save the game state.
using System;
using System.Collections.Generic;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Services
{
    public interface IGameStateService
    {
        IEnumerator<GameState> Load();
        void Save(Action transaction);
        void ManipulateGameState(Action transaction);
        Future<bool> ForceSaveGameState();
        IEnumerator<bool> ResetUser();
        void StopSerialising();
        void ResumeSerialising();
        void RegisterLifeCycleEvent();
    }
}
