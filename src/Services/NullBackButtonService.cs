/*
 * Does nothing: a back-button service whose Enable, Disable, Update and Dispose are empty, with
 * IsLocked only stored.
 */
namespace Alsanor.Adv5.Services
{
    using System;

    public class NullBackButtonService : IDisposable, IBackButtonService, ILifeCycleUpdate
    {
        public NullBackButtonService() : base() { }

        public bool IsLocked { get; set; }

        public void Enable(bool ignoreLock = false)
        {
        }

        public void Disable(bool ignoreLock = false)
        {
        }

        public void Update(float deltaTime)
        {
        }

        public void Dispose()
        {
        }
    }
}
