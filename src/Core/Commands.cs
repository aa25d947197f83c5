// The game's command interfaces (Alsanor.Adv5.Core): commands are created by the InjectionFactory and run once;
// the async forms return the coroutine that does the work, the result forms hand back a value.
using System.Collections;
using System.Collections.Generic;

namespace Alsanor.Adv5.Core
{
    public interface ICommand
    {
        void Execute();
    }

    public interface ICommandAsync
    {
        IEnumerator Execute();
    }

    public interface IResultCommand<T>
    {
        T Execute();
    }

    public interface IResultCommandAsync<T>
    {
        IEnumerator<T> Execute();
    }
}
