// Stand-in for NodeCanvas.BehaviourTrees: the behaviour-tree node and connection base types and the owner component
// that holds a graph, read from its serialized form.
using System;
using System.IO;
using NodeCanvas.Framework;
using UnityEngine;
using UnityEngine.StandIn;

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
        // The graph in its serialized form, as the owner keeps it: here the path of a JSON file of the shipped data
        // (see Graph.Read), read when the graph is first asked for.
        public string serializedGraph;
        [NonSerialized] private Graph built;

        public Graph graph
        {
            get { return built ?? (built = serializedGraph == null ? new Graph() : Graph.Read(File.ReadAllText(Path.Combine(Folders.Shipped, serializedGraph)), gameObject)); }
        }
    }
}
