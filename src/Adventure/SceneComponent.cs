// The game's adventure scene component: the main scene of an adventure or a sub scene (e.g. a close-up) shown over
// it; completing the main scene finishes the adventure (the callback given to Setup), a sub scene closes.
using System;

using UnityEngine;

namespace Alsanor.Adv5.Adventure
{
    public class SceneComponent : AdventureComponent, ITrackingCheckpoint
    {
        private Action onComplete;
        private bool isSubScene;

        public GameObject Scene { get; private set; }
        public TrackingCheckpoint TrackingCheckpoint { get; private set; }

        public SceneComponent(GameObject scene, bool isTrackingCheckpoint)
        {
            Scene = scene;
            TrackingCheckpoint = new TrackingCheckpoint { IsActive = isTrackingCheckpoint };
        }

        // parent: the main scene's object for a sub scene (hidden until displayed), null for the main scene.
        public void Setup(GameObject parent, Action onComplete)
        {
            this.onComplete = onComplete;
            isSubScene = parent != null;
            if (isSubScene && Scene != null)
            {
                Scene.transform.SetParent(parent.transform, true);
                Scene.SetActive(false);
            }
        }

        public override void Begin()
        {
            if (Scene != null)
            {
                Scene.SetActive(true);
            }
            base.Begin();
        }

        public override void Complete()
        {
            if (IsCompleted)
            {
                return;
            }
            TrackingCheckpoint.IsTriggered = true;
            if (isSubScene && Scene != null)
            {
                Scene.SetActive(false);
            }
            base.Complete();
            onComplete?.Invoke();
        }
    }
}
