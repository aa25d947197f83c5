// The game's helper to run a coroutine on a behaviour (Alsanor.Adv5.Core): it stops with the behaviour, and an error
// goes to the global error handler as with IEnumerator.StartAndCatch().
using System.Collections;

using Alsanor.Coroutines;
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public static class MonoBehaviourExtensions
    {
        public static Coroutine StartAndCatch(this MonoBehaviour behaviour, IEnumerator routine)
        {
            return behaviour.StartCoroutine(routine.Catch(exception => { GlobalErrorHandler.Instance.HandleError(exception); }));
        }
    }
}
