// Stand-in for NodeCanvas.Framework (ParadoxNotion): a graph of nodes joined by connections, as plain data the game's
// adventure nodes extend and read. No editor and no graph runner: the game only walks the graph.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ParadoxNotion.Design;

namespace NodeCanvas.Framework
{
    public abstract class Node
    {
        public Graph graph;
        public readonly List<Connection> inConnections = new List<Connection>();
        public readonly List<Connection> outConnections = new List<Connection>();

        public virtual string name => GetType().GetCustomAttribute<NameAttribute>()?.name ?? GetType().Name;
        public virtual int maxInConnections => -1;
        public virtual int maxOutConnections => -1;
        public virtual bool allowAsPrime => true;
        public virtual bool showCommentsBottom => false;

        public virtual void OnValidate(Graph assignedGraph)
        {
        }

        public List<Node> GetChildNodes()
        {
            return outConnections.Select(c => c.targetNode).ToList();
        }
    }

    public class Connection
    {
        public readonly Node sourceNode;
        public readonly Node targetNode;

        // Joins source to target (adds itself to both nodes' connection lists).
        public Connection(Node source, Node target)
        {
            sourceNode = source;
            targetNode = target;
            source.outConnections.Add(this);
            target.inConnections.Add(this);
        }
    }

    public class Graph
    {
        public readonly List<Node> allNodes = new List<Node>();
        public Node primeNode;

        public List<T> GetAllNodesOfType<T>() where T : Node
        {
            return allNodes.OfType<T>().ToList();
        }
    }
}
