/*
 * Node holding two input lists of scene items and a list of result objects. It accepts no
 * connections at all. It also defines fixed 100-pixel GUILayout height and width options and an
 * "<EMPTY>" text constant for IMGUI layout.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace Alsanor.Adv5.Adventure
{
    [Name("Matrix")]
    [Description("")]
    [Category("Adventure5")]
    public class MatrixNode : AdventureNode
    {
        public List<AdventureSceneItem> InputX;
        public List<AdventureSceneItem> InputY;

        public List<GameObject> Result;

        private const string GUIElementEmpty = "<EMPTY>";

        public override int maxInConnections
        {
            get { return 0; }
        }

        public override int maxOutConnections
        {
            get { return 0; }
        }

        private GUILayoutOption GUIElementHeight
        {
            get { return GUILayout.Height(100); }
        }

        private GUILayoutOption GUIElementWidth
        {
            get { return GUILayout.Width(100); }
        }
    }
}
