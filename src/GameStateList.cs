// The game's state containers: a list or dictionary view over the collection that a state class serialises,
// changed in place, where every change must happen while the game state is open for writing (Assert.StartWrite).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5
{
    public class GameStateList<T> : Collection<T>
    {
        public GameStateList(IList<T> list) : base(list)
        {
        }

        public int RemoveAll(Predicate<T> match)
        {
            var removed = 0;
            for (var i = Count - 1; i >= 0; i--)
            {
                if (match(this[i]))
                {
                    RemoveAt(i);
                    removed++;
                }
            }
            return removed;
        }

        protected override void InsertItem(int index, T item)
        {
            Assert.InWriteMode();
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            Assert.InWriteMode();
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            Assert.InWriteMode();
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            Assert.InWriteMode();
            base.ClearItems();
        }
    }
}
