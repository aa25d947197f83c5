// Stand-in for NodeCanvas.Framework (ParadoxNotion): a graph of nodes joined by connections, as plain data the game's
// adventure nodes extend and read, read from its serialized JSON. No editor and no graph runner: the game only walks
// the graph.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using ParadoxNotion.Design;
using UnityEngine;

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

        // A graph from its serialized JSON: {"nodes": [{"type": "<node type>", "<field>": <value>, ...}, ...],
        // "connections": [[<source index>, <target index>], ...]}; the first node is the prime node. A value is read as its
        // field's type; an object field takes the path of an object below 'owner'.
        public static Graph Read(string json, GameObject owner)
        {
            var document = JObject.Parse(json);
            var graph = new Graph();
            foreach (JObject entry in document["nodes"])
            {
                var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(assembly => assembly.GetTypes())
                    .First(t => t.IsSubclassOf(typeof(Node)) && (t.Name == (string)entry["type"] || t.FullName == (string)entry["type"]));
                var node = (Node)Activator.CreateInstance(type);
                foreach (var property in entry.Properties().Where(property => property.Name != "type"))
                {
                    var field = type.GetField(property.Name);
                    field.SetValue(node, AssetBundle.Value(field.FieldType, property.Value.ToString(), owner));
                }
                node.graph = graph;
                graph.allNodes.Add(node);
            }
            foreach (JArray pair in document["connections"] ?? new JArray())
            {
                new BehaviourTrees.BTConnection(graph.allNodes[(int)pair[0]], graph.allNodes[(int)pair[1]]);
            }
            graph.primeNode = graph.allNodes.FirstOrDefault();
            return graph;
        }

        public List<T> GetAllNodesOfType<T>() where T : Node
        {
            return allNodes.OfType<T>().ToList();
        }
    }
}
