/*
 * A hidden-object item whose inspector difficulty ranges from 0 to 4, plus a collider touch test
 * between any two scene items.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using static Alsanor.Coroutines.Coroutines;

// ReSharper disable All

namespace Alsanor.Adv5.HiddenObject
{
    public class HiddenObjectSceneItem : SceneItem
    {
        [Range(0, 4)]
        [Header("Hidden Object - Item")]
        public int          Difficulty;
    }
    
    public static class SceneItemBaseExtensions
    {
        public static bool IsTouching(this SceneItem item, SceneItem next)
        {
            // Relies on contacts from the latest 2D physics step.
            return Physics2D.IsTouching(item.Collider, next.Collider);
        }
    }
}
