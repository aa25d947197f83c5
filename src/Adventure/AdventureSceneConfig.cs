/*
 * Turns an adventure scene's behaviour-tree graph into runtime components and wires them together.
 * Setup stores the graph owner, and the Create methods then build one component per node of each
 * kind, keyed by that node. Pickups and blockers are also registered in sceneLookup under their
 * scene item. The Setup methods walk each node's connections to give components their commands,
 * lines, requirements and gates, which needs every dictionary filled first. Hint and
 * complete-scene commands are added last. BeginMainSceneCommands then starts the prime scene, and
 * the query methods report hint items and tracking checkpoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;

using Alsanor.Services.AssetBundleManager;

using Alsanor.Adv5.Core;

using Alsanor.Adv5.Adventure;
using Alsanor.Adv5.Services;

using Alsanor.Coroutines;

namespace Alsanor.Adv5.Adventure
{
    public class AdventureSceneConfig
    {
        [Inject]
        public InjectionFactory InjectionFactory { get; set; }

        [Inject]
        public AdventureSceneCommandFactory CommandFactory { get; set; }

        [Inject]
        public DialogueConfigService AdventureSceneLineConfigService { get; set; }

        [Inject]
        public AdventureController AdventureController { get; set; }

        /// <summary>
        /// Holds only pickup and blocker components. Scenes, lines, gates and the other kinds live
        /// in their own node-keyed dictionaries below.
        /// </summary>
        public Dictionary<SceneItem, InteractableComponent> SceneLookup
        {
            get { return sceneLookup; }
        }

        private Dictionary<SceneItem, InteractableComponent> sceneLookup = new Dictionary<SceneItem, InteractableComponent>();

        private Dictionary<PickupNode, PickupComponent> pickupObjects = new Dictionary<PickupNode, PickupComponent>();
        private Dictionary<BlockerNode, BlockerComponent> blockerObjects = new Dictionary<BlockerNode, BlockerComponent>();
        private Dictionary<SceneNode, SceneComponent> sceneObjects = new Dictionary<SceneNode, SceneComponent>();
        private Dictionary<GateNode, GateComponent> gateObjects = new Dictionary<GateNode, GateComponent>();
        private Dictionary<LineNode, LineComponent> lineObjects = new Dictionary<LineNode, LineComponent>();
        private Dictionary<CombinePickupsNode, CombinePickupsComponent> combinePickupsObjects = new Dictionary<CombinePickupsNode, CombinePickupsComponent>();
        private Dictionary<MatrixNode, MatrixComponent> matrixObjects = new Dictionary<MatrixNode, MatrixComponent>();
        private Dictionary<MultipleChoiceNode, MultipleChoiceComponent> multipleChoiceObjects = new Dictionary<MultipleChoiceNode, MultipleChoiceComponent>();
        /// <summary>
        /// Set by Setup. Every other method reads its graph, so none of them may run before Setup.
        /// </summary>
        private BehaviourTreeOwner owner;

        private void CreateItems()
        {
            IList<PickupNode> nodes = owner.graph.GetAllNodesOfType<PickupNode>();

            foreach(var node in nodes)
            {
                var component = new PickupComponent(node.AdventureSceneItem, node.NoteText, node.HasHint, node.IsTrackingCheckpoint, node.InventoryRepresentation);

                pickupObjects.Add(node, component);
                // Dictionary.Add throws on a repeated scene item, so no two pickup or blocker
                // nodes may share one AdventureSceneItem.
                sceneLookup.Add(node.AdventureSceneItem, component);
            }
        }

        private void CreateBlockers()
        {
            IList<BlockerNode> nodes = owner.graph.GetAllNodesOfType<BlockerNode>();

            foreach (var node in nodes)
            {
                // Built through InjectionFactory with the node's data as arguments, whereas
                // pickups are constructed directly.
                var component = InjectionFactory.Create<BlockerComponent>(node.AdventureSceneItem, node.NoteText, node.HasHint, node.IsTrackingCheckpoint);

                blockerObjects.Add(node, component);
                sceneLookup.Add(node.AdventureSceneItem, component);
            }
        }

        private void CreateScenes()
        {
            IList<SceneNode> nodes = owner.graph.GetAllNodesOfType<SceneNode>();

            foreach (var node in nodes)
            {
                var component = new SceneComponent(node.Scene, node.IsTrackingCheckpoint);

                sceneObjects.Add(node, component);
            }
        }

        private void CreateGates()
        {
            IList<GateNode> nodes = owner.graph.GetAllNodesOfType<GateNode>();

            foreach (var node in nodes)
            {
                var component = new GateComponent();

                gateObjects.Add(node, component);
            }
        }

        private void CreateLines()
        {
            IList<LineNode> nodes = owner.graph.GetAllNodesOfType<LineNode>();

            foreach (var node in nodes)
            {
                // Each line's text key comes from the dialogue config, looked up by the current
                // chapter id and the node's LocalizationString.
                var config = AdventureSceneLineConfigService.GetLine(AdventureController.sceneConfig.ChapterId, node.LocalizationString);
                var component = new LineComponent(config.TextKey, node.AdventureSceneItem, node.IsTrackingCheckpoint);

                lineObjects.Add(node, component);
            }
        }

        private void CreateCombinePickups()
        {
            IList<CombinePickupsNode> nodes = owner.graph.GetAllNodesOfType<CombinePickupsNode>();

            foreach(var node in nodes)
            {
                var combinePickups = new CombinePickupsComponent();

                combinePickupsObjects.Add(node, combinePickups);
            }
        }

        private void CreateCompleteSceneCommands()
        {
            IList<CompleteSceneNode> nodes = owner.graph.GetAllNodesOfType<CompleteSceneNode>();

            foreach (var node in nodes)
            {
                AdventureComponent sourceComponent = null;

                // Only the first incoming connection is read, so the node needs at least one. A
                // source other than a pickup, blocker, scene or line node leaves sourceComponent
                // null.
                Connection inputConnection = node.inConnections[0];

                if (inputConnection.sourceNode is PickupNode)
                {
                    sourceComponent = pickupObjects[((PickupNode)inputConnection.sourceNode)];
                }

                if (inputConnection.sourceNode is BlockerNode)
                {
                    sourceComponent = blockerObjects[((BlockerNode)inputConnection.sourceNode)];
                }

                if (inputConnection.sourceNode is SceneNode)
                {
                    sourceComponent = sceneObjects[((SceneNode)inputConnection.sourceNode)];
                }

                if (inputConnection.sourceNode is LineNode)
                {
                    sourceComponent = lineObjects[((LineNode)inputConnection.sourceNode)];
                }

                // The first outgoing connection must lead to a SceneNode, or the cast throws. The
                // command is built for that scene's component and attached to the source's
                // complete commands.
                SceneComponent sceneComponent = sceneObjects[((SceneNode)node.outConnections[0].targetNode)];

                CompleteSceneCommand completeSceneCommand = InjectionFactory.Create<CompleteSceneCommand>(sceneComponent);

                sourceComponent.AddCompleteCommand(completeSceneCommand);
            }
        }

        private void CreateHintCommands()
        {
            // Runs once sceneLookup is full, so every pickup and blocker with HasHint gets an
            // EnableHintCommand among its begin commands and a CompleteHintCommand among its
            // complete commands.
            foreach(var kvp in sceneLookup)
            {
                if(kvp.Value.HasHint)
                {
                    kvp.Value.AddBeginCommand(InjectionFactory.Create<EnableHintCommand>(kvp.Key));
                    kvp.Value.AddCompleteCommand(InjectionFactory.Create<CompleteHintCommand>(kvp.Value));
                }
            }
        }

        private void CreateMatrix()
        {
            IList<MatrixNode> nodes = owner.graph.GetAllNodesOfType<MatrixNode>();

            foreach(var node in nodes)
            {
                // Matrix inputs are resolved through SceneLookup, so CreateItems and
                // CreateBlockers must run first. Each listed scene item must belong to a blocker,
                // or the cast throws; an unregistered item throws KeyNotFoundException.
                var X = new List<BlockerComponent>();

                foreach(var sceneItem in node.InputX)
                {
                    X.Add((BlockerComponent)SceneLookup[sceneItem]);
                }

                var Y = new List<BlockerComponent>();

                foreach (var sceneItem in node.InputY)
                {
                    Y.Add((BlockerComponent)SceneLookup[sceneItem]);
                }

                var result = node.Result;

                MatrixComponent component = new MatrixComponent(X, Y, result);

                matrixObjects.Add(node, component);
            }
        }

        private void CreateMultipleChoice()
        {
            IList<MultipleChoiceNode> nodes = owner.graph.GetAllNodesOfType<MultipleChoiceNode>();

            foreach (var node in nodes)
            {
                var component = new MultipleChoiceComponent(node);
                multipleChoiceObjects.Add(node, component);
            }
        }

        /// <summary>
        /// Order matters. Creation fills every dictionary before any Setup method looks nodes up in
        /// them, and CreateMatrix follows the item and blocker creation it reads. Hint and
        /// complete-scene commands are added through AddBeginCommand and AddCompleteCommand only
        /// after the Setup methods have assigned the command lists. A second call would add the
        /// same nodes again and throw from Dictionary.Add.
        /// </summary>
        public void Setup(BehaviourTreeOwner owner, Action onComplete)
        {
            this.owner = owner;

            CreateItems();
            CreateBlockers();
            CreateScenes();
            CreateGates();
            CreateLines();
            CreateCombinePickups();
            CreateMatrix();
            CreateMultipleChoice();

            SetupItems();
            SetupLines();
            SetupBlockers();
            SetupScenes(onComplete);
            SetupGates();
            SetupCombinePickups();
            SetupMultipleChoice();

            CreateHintCommands();
            CreateCompleteSceneCommands();
        }

        public void BeginMainSceneCommands()
        {
            // The graph's prime node must be a SceneNode; its component is the main scene.
            sceneObjects[((SceneNode)owner.graph.primeNode)].Begin();
        }

        /// <summary>
        /// Commands come from two kinds of target, and all other targets are ignored. A CommandNode
        /// yields one command per outgoing connection of that command node, built by CommandFactory
        /// from the node's Type and the connection's target. A HideNoteUINode yields one
        /// HideNoteUICommand.
        /// </summary>
        private List<ICommand> GetOutgoingCommands(BTNode node)
        {
            List<ICommand> commands = new List<ICommand>();

            // Get commands beginning with name command
            foreach (Connection connection in node.outConnections)
            {
                if (connection.targetNode is CommandNode)
                {
                    CommandNode commandNode = (CommandNode)connection.targetNode;

                    foreach (Connection endConnection in commandNode.outConnections)
                    {
                        // Create ICommand objects for each one
                        ICommand createdCommand = CommandFactory.Create(commandNode.Type, endConnection.targetNode, sceneLookup, sceneObjects, lineObjects, multipleChoiceObjects);

                        commands.Add(createdCommand);
                    }

                    // Hint commands get sort key 1 and all others 0, so sorting moves hint
                    // commands behind the rest. For example, [EnableHint, A, B] has keys [1, 0,
                    // 0], so EnableHint ends up last. The sort runs after each command node, so a
                    // HideNoteUI command from a later connection is appended after it.
                    commands.Sort((ICommand a, ICommand b) => (a is EnableHintCommand || a is DisableHintCommand ? 1 : 0).CompareTo(b is EnableHintCommand || b is DisableHintCommand ? 1 : 0));
                }

                if (connection.targetNode is HideNoteUINode)
                {
                    // Place HideNoteUi Command here.
                    ICommand command = InjectionFactory.Create<HideNoteUICommand>();
                    commands.Add(command);
                }
            }

            return commands;
        }

        /// <summary>
        /// Returns the component of the first BlockerNode this gate leads to, or null if it leads
        /// to none.
        /// </summary>
        private BlockerComponent GetOutgoingBlocker(GateNode key)
        {
            foreach(Connection connection in key.outConnections)
            {
                if(connection.targetNode is BlockerNode)
                {
                    return blockerObjects[((BlockerNode)connection.targetNode)];
                }
            }

            return null;
        }

        /// <summary>
        /// A blocker takes a single requirement: the first incoming PickupNode wins and any further
        /// pickups are ignored. Returns null when there is none.
        /// </summary>
        private PickupComponent GetRequirementForBlocker(BlockerNode node)
        {
            foreach(Connection connection in node.inConnections)
            {
                if(connection.sourceNode is PickupNode)
                {
                    return pickupObjects[((PickupNode)connection.sourceNode)];
                }
            }

            return null;
        }

        private List<PickupComponent> GetRequirementsForCombinePickups(CombinePickupsNode node)
        {
            List<PickupComponent> requirements = new List<PickupComponent>();

            foreach (Connection connection in node.inConnections)
            {
                if (connection.sourceNode is PickupNode)
                {
                    requirements.Add(pickupObjects[((PickupNode)connection.sourceNode)]);
                }
            }

            return requirements;
        }

        /// <summary>
        /// Keys are the line node's scene item, or the boxed integer 0 for a line without one. That
        /// allows at most one such line per blocker, and any repeated key makes Add throw.
        /// </summary>
        private Dictionary<object, LineComponent> GetLinesForBlocker(BlockerNode node)
        {
            Dictionary<object, LineComponent> lines = new Dictionary<object, LineComponent>();

            foreach (Connection connection in node.outConnections)
            {
                if (connection.targetNode is LineNode)
                {
                    LineNode lineNode = (LineNode)connection.targetNode;

                    // Null can not be used as a key, lookup is never null.
                    object key = lineNode.AdventureSceneItem;

                    if (lineNode.AdventureSceneItem == null)
                    {
                        key = 0;
                    }

                    lines.Add(key, lineObjects[lineNode]);
                }
            }

            return lines;
        }

        /// <summary>
        /// Only the first line node reached from the pickup is used. Returns null if there is none.
        /// </summary>
        private LineComponent GetLineForPickup(PickupNode node)
        {
            foreach (Connection connection in node.outConnections)
            {
                if (connection.targetNode is LineNode)
                {
                    LineNode lineNode = (LineNode)connection.targetNode;

                    return lineObjects[lineNode];
                }
            }

            return null;
        }

        /// <summary>
        /// Pickup and blocker sources become requirements in connection order; sources of any other
        /// type are skipped.
        /// </summary>
        private List<InteractableComponent> GetRequirementsForGate(GateNode node)
        {
            List<InteractableComponent> requirements = new List<InteractableComponent>();

            foreach (Connection connection in node.inConnections)
            {
                if (connection.sourceNode is PickupNode)
                {
                    requirements.Add(pickupObjects[((PickupNode)connection.sourceNode)]);
                }
                else if (connection.sourceNode is BlockerNode)
                {
                    requirements.Add(blockerObjects[((BlockerNode)connection.sourceNode)]);
                }
            }
            return requirements;
        }

        /// <summary>
        /// Returns the first PickupNode target, or null. CombinePickupsNode validation accepts
        /// exactly one pickup target.
        /// </summary>
        private PickupComponent GetCombinePickupsResult(BTNode node)
        {
            foreach (BTConnection connection in node.outConnections)
            {
                if (connection.targetNode is PickupNode)
                {
                    PickupNode pickupNode = (PickupNode)connection.targetNode;

                    return pickupObjects[pickupNode];
                }
            }

            return null;
        }

        /// <summary>
        /// One DisplayAndCollectPickupCommand per pickup the node leads to, in connection order.
        /// </summary>
        private List<ICommand> GetDisplayAndCollectPickupCommands(BTNode node)
        {
            List<ICommand> commands = new List<ICommand>();

            foreach (Connection connection in node.outConnections)
            {
                if (connection.targetNode is PickupNode)
                {
                    commands.Add(InjectionFactory.Create<DisplayAndCollectPickupCommand>(pickupObjects[((PickupNode)connection.targetNode)]));
                }
            }

            return commands;
        }

        public IEnumerable<InteractableComponent> GetHintItems()
        {
            // Returns a lazy query, so it reflects HasHint at the moment it is enumerated.
            return SceneLookup.Values.Where(o => o.HasHint);
        }

        public GameObject GetMainSceneGameObject()
        {
            return ((SceneNode)owner.graph.primeNode).Scene;
        }

        /// <summary>
        /// Counts active checkpoints among pickups, blockers, scenes and lines. Gate, combine,
        /// matrix and multiple-choice components are not included.
        /// </summary>
        public int GetTrackingCheckpointsCount()
        {
            return (from component in GetComponentsWithTrackingCheckpoints()
                    where component.TrackingCheckpoint.IsActive
                    select component).Count();
        }

        public int GetTrackingCheckpointsTriggeredCount()
        {
            return (from component in GetComponentsWithTrackingCheckpoints()
                    where component.TrackingCheckpoint.IsTriggered
                    select component).Count();
        }

        private IEnumerable<ITrackingCheckpoint> GetComponentsWithTrackingCheckpoints()
        {
            // Cast requires each of these components to implement ITrackingCheckpoint; otherwise
            // enumeration throws InvalidCastException.
            return from component in SceneLookup.Values.Cast<ITrackingCheckpoint>().Concat(sceneObjects.Values.Cast<ITrackingCheckpoint>().Concat(lineObjects.Values.Cast<ITrackingCheckpoint>()))
                   select component;
        }

        #region Setup Methods

        private void SetupItems()
        {
            // A pickup's complete commands come from its command and hide-note connections, and
            // its line is the first line node it leads to.
            foreach (var kvp in pickupObjects)
            {
                // Create commands and assign them to Pickups.
                kvp.Value.SetCompleteCommands(GetOutgoingCommands(kvp.Key));

                // Create line and assign it to Pickups.
                kvp.Value.SetLine(GetLineForPickup(kvp.Key));
            }
        }

        private void SetupLines()
        {
            foreach (var kvp in lineObjects)
            {
                // A line with no outgoing connection gets neither a next line nor commands.
                if (kvp.Key.outConnections.Count > 0)
                {
                    // Only the first child counts. A line child is chained as next, while any
                    // other child makes this line take the outgoing commands.
                    Node next = kvp.Key.GetChildNodes()[0];
                    if (next is LineNode)
                    {
                        kvp.Value.next = lineObjects[(LineNode)next];
                    }
                    else
                    {
                        kvp.Value.SetCompleteCommands(GetOutgoingCommands(kvp.Key));
                    }
                }
            }
        }

        private void SetupBlockers()
        {
            foreach (var kvp in blockerObjects)
            {
                // A blocker with no incoming pickup receives a null requirement.
                kvp.Value.SetRequirement(GetRequirementForBlocker(kvp.Key));

                // Create commands, assign to Blocker
                var commands = new List<ICommand>();

                // Outgoing commands come before the display-and-collect commands for pickups the
                // blocker leads to.
                commands.AddRange(GetOutgoingCommands(kvp.Key));
                commands.AddRange(GetDisplayAndCollectPickupCommands(kvp.Key));

                kvp.Value.SetCompleteCommands(commands);

                // Create line, assign it to Blocker
                kvp.Value.SetLines(GetLinesForBlocker(kvp.Key));
            }
        }

        private void SetupScenes(Action onCompleteAction)
        {
            foreach (var kvp in sceneObjects)
            {
                // Only the main scene, the graph's prime node, receives the caller's onComplete
                // and no parent. Every other scene is parented to the main scene's GameObject and
                // gets no callback.
                bool isMainScene = kvp.Key.graph.primeNode == kvp.Key;

                Action onComplete = isMainScene ? onCompleteAction : null;
                GameObject parent = isMainScene ? null : GetMainSceneGameObject();

                kvp.Value.Setup(parent, onComplete);

                var commands = new List<ICommand>();

                commands.AddRange(GetOutgoingCommands(kvp.Key));
                commands.AddRange(GetDisplayAndCollectPickupCommands(kvp.Key));

                kvp.Value.SetBeginCommands(commands);
            }
        }

        private void SetupGates()
        {
            foreach (var kvp in gateObjects)
            {
                var requirements = GetRequirementsForGate(kvp.Key);
                foreach(var requirement in requirements)
                {
                    // Each requirement keeps a reference back to the gate it feeds.
                    requirement.SetGate(kvp.Value);
                }

                // If the gate leads to no blocker, the outgoing component is null.
                kvp.Value.SetOutgoingComponent(GetOutgoingBlocker(kvp.Key));
                kvp.Value.SetRequirements(requirements);
                kvp.Value.SetCompleteCommands(GetOutgoingCommands(kvp.Key));
            }
        }

        private void SetupCombinePickups()
        {
            foreach (var kvp in combinePickupsObjects)
            {
                var requirements = GetRequirementsForCombinePickups(kvp.Key);
                var result = GetCombinePickupsResult(kvp.Key);

                foreach (var requirement in requirements)
                {
                    // Every input pickup is told which pickup the combination produces.
                    requirement.SetCombinableResult(result);
                }

                // The combine node has no component that runs commands, so its commands go into
                // the resulting pickup through InsertCompleteCommand.
                GetOutgoingCommands(kvp.Key).ForEach((ICommand command) =>
                {
                    result.InsertCompleteCommand(command);
                });
            }
        }

        /// <summary>
        /// Public, unlike the other Setup methods, and also called by Setup once the
        /// multiple-choice components exist.
        /// </summary>
        public void SetupMultipleChoice()
        {
            foreach(var kvp in multipleChoiceObjects)
            {
                var outgoingCommands = GetOutgoingCommands(kvp.Key);
                kvp.Value.SetCompleteCommands(outgoingCommands);
            }
        }

        #endregion
    }
}
