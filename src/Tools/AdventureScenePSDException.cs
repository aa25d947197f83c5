/*
 * Exception type that carries only a message and adds no state of its own.
 */
using System;

namespace Alsanor.Adv5.Tools
{
    public class AdventureScenePSDException : Exception
    {
        public AdventureScenePSDException(string message) : base(message)
        {
        }
    }
}
