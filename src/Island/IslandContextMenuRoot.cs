/*
 * Scene root of the island context menu. It holds the panel, its CanvasGroup and one
 * inspector-assigned view per menu kind, and its SceneRoot type arguments pair it with
 * IslandContextMenuController, which picks the view controllers that drive these views.
 */
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class IslandContextMenuRoot : SceneRoot<IslandContextMenuRoot, IslandContextMenuController>
    {
        public RectTransform Panel;
        public CanvasGroup PanelCanvasGroup;
        public ContextMenuDecorationsView DecorationsView;
        public ContextMenuBuildingsView BuildingsView;
        public ContextMenuPlacementView PlacementView;
        public ContextMenuMovementView MovementView;
        public ContextMenuClearView ClearView;
        public ContextMenuTimerView TimerView;
        public ContextMenuConstructionView ConstructionView;
        public ContextMenuRegionView RegionView;
        public ContextMenuLandmarksView LandmarksView;
        public ContextMenuAnimationsAndEffectsView ContextMenuAnimationsAndEffectsView;
    }
}
