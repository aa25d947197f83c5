// The game's adventure component: the runtime form of one node of an adventure scene graph (AdventureSceneConfig
// builds them). Beginning runs its begin commands; completing runs its complete commands once and raises OnComplete.
using System;
using System.Collections.Generic;

using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public abstract class AdventureComponent
    {
        private readonly List<ICommand> beginCommands = new List<ICommand>();
        private readonly List<ICommand> completeCommands = new List<ICommand>();

        public event Action<AdventureComponent> OnComplete;

        public bool IsCompleted { get; private set; }

        public void AddBeginCommand(ICommand command)
        {
            beginCommands.Add(command);
        }

        public void SetBeginCommands(List<ICommand> commands)
        {
            beginCommands.Clear();
            beginCommands.AddRange(commands);
        }

        public void AddCompleteCommand(ICommand command)
        {
            completeCommands.Add(command);
        }

        public void InsertCompleteCommand(ICommand command)
        {
            completeCommands.Insert(0, command);
        }

        public void SetCompleteCommands(List<ICommand> commands)
        {
            completeCommands.Clear();
            completeCommands.AddRange(commands);
        }

        public virtual void Begin()
        {
            // A command may add commands while running: run a copy.
            new List<ICommand>(beginCommands).ForEach(command => command.Execute());
        }

        public virtual void Complete()
        {
            if (IsCompleted)
            {
                return;
            }
            IsCompleted = true;
            new List<ICommand>(completeCommands).ForEach(command => command.Execute());
            OnComplete?.Invoke(this);
        }
    }
}
