/*
 * Holds the Inspector-assigned scene references that IslandIsometryController reads during Init
 * and input setup. These include fallback sprites, selection and touch components, the camera, the
 * view-factory prefab and containers, and the water, boat and plane views.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class IslandIsometryRoot : SceneRoot<IslandIsometryRoot, IslandIsometryController>
    {
        [Header("default")]
        public List<Sprite> FallbackSprites;

        public SelectionView SelectionView;

        public TouchInteractionReceiver TouchInteractionReceiver;

        /// <summary>
        /// Read only for its offset and size, which become the movement and zoom bounds; the
        /// controller disables the component.
        /// </summary>
        public BoxCollider2D InteractionBoundary;
        public Canvas InputCanvas;
        public Camera IsoCamera;

        [Header("iso item factory")] 
        public IsoItemView IsoItemViewPrefab;

        public Transform IsoItemContainer;
        public ParticleSystem ShrubHighlightParticleSystem;
        public Transform GroundTilesContainer;

        [Header("debug")] 
        public LineRenderer DebugGridLineRendererPrefab;

        public Transform DebugGridContainer;

        public IsometryWaterView IsometryWaterView;
        public IsometryVisitFriendsBoatView IsometryVisitFriendsBoatView;
        public IsometryPlaneView IsometryPlaneView;
    }
}
