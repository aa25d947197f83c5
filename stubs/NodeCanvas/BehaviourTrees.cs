// Stand-in for NodeCanvas.BehaviourTrees: the behaviour-tree node and connection base types and the owner component
// that holds a graph (an empty one until something fills it).
using NodeCanvas.Framework;
using UnityEngine;

namespace NodeCanvas.BehaviourTrees
{
    public abstract class BTNode : Node
    {
    }

    public class BTConnection : Connection
    {
        public BTConnection(Node source, Node target) : base(source, target)
        {
        }
    }

    public class BehaviourTreeOwner : MonoBehaviour
    {
        public Graph graph = new Graph();
    }
}
