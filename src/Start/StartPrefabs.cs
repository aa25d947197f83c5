/*
 * Holds inspector-assigned startup references: the lifecycle, event system and cameras; three
 * logger configs (default, debug, WebGL); the rewards and materials sprite libraries; and a video
 * player prefab. Header attributes group them in the inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Video;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Start
{
    public class StartPrefabs : MonoBehaviour
    {
        [Header("misc")] public LifeCycle LifeCyclePrefab;
        public EventSystem EventSystemPrefab;
        public Camera BackgroundCamera;
        public Camera UICamera;

        [Header("logger")] 
        public NLogConfig LoggerPrefab;
        public NLogConfig LoggerDebugPrefab;
        public NLogConfig LoggerWebGLPrefab;

        [Header("sprite libraries")] public SpriteLibrary RewardsSpriteLibrary;
        public SpriteLibrary MaterialsSpriteLibrary;

        [Header("video player")] public VideoPlayer VideoPlayerPrefab;
    }
}
