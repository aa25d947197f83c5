// The persistence store GameStateService talks to: local and remote state, forced saves (Mobile/WebGL variants).
using System;
using System.Collections.Generic;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Services
{
    public interface IPersistenceStoreProxy : IDisposable
    {
        void Init();
        IEnumerator<OptionalResult<GameState>> LoadGameState(string userId);
        IEnumerator<OptionalResult<GameState>> LoadRemoteGameState(string userId);
        IEnumerator<bool> SaveGameState(GameState gameState);
        IEnumerator<bool> ForceSaveGameState(GameState gameState);
        IEnumerator<bool> ResetUser();
        void StopSerialising();
    }
}
