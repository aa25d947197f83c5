// Lifecycle of DefaultStoreListener's connection to the store.
namespace Alsanor.Adv5.Services
{
    public enum StoreListenerState
    {
        Uninitialized,
        Initializing,
        Initialized,
        Disposed
    }
}
