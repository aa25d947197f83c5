// Something LifeCycleService updates every frame and disposes at the end.
using System;

namespace Alsanor.Adv5.Services
{
    public interface ILifeCycleUpdate : IDisposable
    {
        void Update(float deltaTime);
    }
}
