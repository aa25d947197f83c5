/*
 * Maps a command type and a graph node to a concrete command, built through the injected
 * InjectionFactory so the command's own injected properties get filled. The node's runtime type
 * picks the branch: interactable nodes support eight command types, while scene, line and
 * multiple-choice nodes support only Display. Most branches look up the node's live component in
 * one of the dictionaries passed in. Collider and hint commands instead take the node's scene item
 * directly. A pairing with no branch falls through to an exception that names both the type and
 * the node class.
 */
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class AdventureSceneCommandFactory
    {
        [Inject]
        public InjectionFactory InjectionFactory { get; set; }

        /// <summary>
        /// Callers must pass all four dictionaries, but only the one matching the node's kind is
        /// read. A node missing from that dictionary makes the indexer throw KeyNotFoundException
        /// before any command is built.
        /// </summary>
        public ICommand Create(CommandNode.CommandType type,
                               NodeCanvas.Framework.Node targetNode,
                               Dictionary<SceneItem, InteractableComponent> interactableObjects,
                               Dictionary<SceneNode, SceneComponent> sceneObjects,
                               Dictionary<LineNode, LineComponent> lineObjects,
                               Dictionary<MultipleChoiceNode, MultipleChoiceComponent> multipleChoiceObjects)
        {
            if (targetNode is InteractableNode)
            {
                var nodeTarget = targetNode as InteractableNode;
                if (type == CommandNode.CommandType.Display)
                {
                    return InjectionFactory.Create<DisplayCommand>(interactableObjects[nodeTarget.AdventureSceneItem]);
                }
                if (type == CommandNode.CommandType.DisplaySlot)
                {
                    return InjectionFactory.Create<DisplaySlotCommand>(interactableObjects[nodeTarget.AdventureSceneItem]);
                }
                if (type == CommandNode.CommandType.EnableCollider)
                {
                    return InjectionFactory.Create<EnableColliderCommand>(nodeTarget.AdventureSceneItem);
                }
                if (type == CommandNode.CommandType.DisableCollider)
                {
                    return InjectionFactory.Create<DisableColliderCommand>(nodeTarget.AdventureSceneItem);
                }
                if (type == CommandNode.CommandType.Hide)
                {
                    return InjectionFactory.Create<HideCommand>(interactableObjects[nodeTarget.AdventureSceneItem]);
                }
                if (type == CommandNode.CommandType.EnableHint)
                {
                    return InjectionFactory.Create<EnableHintCommand>(nodeTarget.AdventureSceneItem);
                }
                if (type == CommandNode.CommandType.DisableHint)
                {
                    return InjectionFactory.Create<DisableHintCommand>(nodeTarget.AdventureSceneItem);
                }
                if (type == CommandNode.CommandType.ConsumePickup)
                {
                    // The `as` cast gives null when the mapped component is not a PickupComponent,
                    // and that null goes into the command as is.
                    return InjectionFactory.Create<ConsumePickupCommand>(interactableObjects[nodeTarget.AdventureSceneItem] as PickupComponent);
                }
            }
            else if (targetNode is SceneNode)
            {
                var nodeTarget = targetNode as SceneNode;
                if (type == CommandNode.CommandType.Display)
                {
                    return InjectionFactory.Create<DisplaySceneCommand>(sceneObjects[nodeTarget]);
                }
            }
            else if (targetNode is LineNode)
            {
                var nodeTarget = targetNode as LineNode;
                if (type == CommandNode.CommandType.Display)
                {
                    return InjectionFactory.Create<DisplayLineCommand>(lineObjects[nodeTarget]);
                }
            }
            else if (targetNode is MultipleChoiceNode)
            {
                var nodeTarget = targetNode as MultipleChoiceNode;
                if (type == CommandNode.CommandType.Display)
                {
                    return InjectionFactory.Create<DisplayMultipleChoiceCommand>(multipleChoiceObjects[nodeTarget]);
                }
            }

            // This is reached for unsupported pairs, such as Hide on a LineNode, and for node
            // classes with no branch. A null targetNode matches no branch and fails on GetType
            // here with a NullReferenceException instead of this message.
            throw new Exception(string.Format("Command node type [{0}] is not supported for node [{1}].", type, targetNode.GetType()));
        }
    }
}
