// The game's matrix component: blockers along X and Y select one result object of a grid (Result[y * X + x]);
// the result of the last completed X and Y blockers is shown, the others hidden.
using System.Collections.Generic;

using UnityEngine;

namespace Alsanor.Adv5.Adventure
{
    public class MatrixComponent : AdventureComponent
    {
        private readonly List<BlockerComponent> x;
        private readonly List<GameObject> result;
        private int selectedX = -1;
        private int selectedY = -1;

        public MatrixComponent(List<BlockerComponent> x, List<BlockerComponent> y, List<GameObject> result)
        {
            this.x = x;
            this.result = result ?? new List<GameObject>();
            x.ForEach(blocker => blocker.OnComplete += _ => Select(x.IndexOf(blocker), selectedY));
            y.ForEach(blocker => blocker.OnComplete += _ => Select(selectedX, y.IndexOf(blocker)));
        }

        private void Select(int column, int row)
        {
            selectedX = column;
            selectedY = row;
            if (selectedX < 0 || selectedY < 0)
            {
                return;
            }
            var index = selectedY * x.Count + selectedX;
            for (var i = 0; i < result.Count; i++)
            {
                if (result[i] != null)
                {
                    result[i].SetActive(i == index);
                }
            }
        }
    }
}
