// The game's PSD layer tree (built by PSDExtensions.CreateGraph): the root has no layer, groups hold their layers.
// Enumerating a node yields the node itself, then all nodes below it, depth first.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using PsdParser;

namespace Alsanor.Adv5.Tools
{
    public class PSDGraphNode : IEnumerable<PSDGraphNode>
    {
        public PSDLayer Layer;
        public PSDGraphNode Parent;
        public readonly List<PSDGraphNode> Children = new List<PSDGraphNode>();

        public string Name => Layer != null ? Layer.name : string.Empty;
        public bool IsRoot => Parent == null;

        public PSDGraphNode FindChild(string name)
        {
            return Children.FirstOrDefault(child => child.Name == name);
        }

        public PSDGraphNode FindChildStartsWith(string prefix)
        {
            return Children.FirstOrDefault(child => child.Name.StartsWith(prefix));
        }

        public List<PSDGraphNode> FindChildrenStartsWith(string prefix)
        {
            return Children.Where(child => child.Name.StartsWith(prefix)).ToList();
        }

        public PSDGraphNode FindChildRecursive(string name)
        {
            return this.Skip(1).FirstOrDefault(node => node.Name == name);
        }

        // The nodes with a layer that is not ignored ('//' prefix); an ignored group hides all below it.
        public IEnumerable<PSDGraphNode> GetUnignored()
        {
            if (Layer != null && Layer.IsIgnored())
            {
                yield break;
            }
            if (Layer != null)
            {
                yield return this;
            }
            foreach (var node in Children.SelectMany(child => child.GetUnignored()))
            {
                yield return node;
            }
        }

        public IEnumerator<PSDGraphNode> GetEnumerator()
        {
            yield return this;
            foreach (var node in Children.SelectMany(child => child))
            {
                yield return node;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
