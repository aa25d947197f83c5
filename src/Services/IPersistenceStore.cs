// Where the game state is stored (SBS key-value store, local file, and the proxies that combine them).
using System.Collections.Generic;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Services
{
    public interface IPersistenceStore
    {
        void Init();
        IEnumerator<OptionalResult<GameState>> LoadGameState(string userId);
        IEnumerator<bool> SaveGameState(GameState gameState);
        IEnumerator<bool> ResetUser();
    }
}
