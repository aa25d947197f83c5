// The game's helpers on GameObjects and components (Alsanor.Adv5.Core): destroy the object owning a component, drop
// all button/pointer listeners below an object, add or remove the shiny button highlight, re-bind the sprite and
// Spine shaders of objects loaded from asset bundles to the shaders of this player.
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Core
{
    public static class GameObjectExtensions
    {
        private const string DefaultSpriteShader = "Sprites/Default";
        private const string SpineSkeletonShader = "Spine/Skeleton";

        public static void DestroyOwner(this Component component)
        {
            if (component != null)
            {
                Object.Destroy(component.gameObject);
            }
        }

        public static void DestroyOwnerImmediate(this Component component)
        {
            if (component != null)
            {
                Object.DestroyImmediate(component.gameObject);
            }
        }

        public static void RemoveAllButtonListeners(this Component component)
        {
            foreach (var button in component.GetComponentsInChildren<Button>(true))
            {
                button.onClick.RemoveAllListeners();
            }
        }

        public static void RemoveAllPointerListeners(this Component component)
        {
            foreach (var listener in component.GetComponentsInChildren<PointerListener>(true))
            {
                listener.RemoveAllListeners();
            }
        }

        public static void AddButtonHighlight(this GameObject gameObject)
        {
            SpriteEffectFactory.AddButtonHighlight(gameObject);
        }

        public static void RemoveButtonHighlight(this GameObject gameObject)
        {
            SpriteEffectFactory.RemoveButtonHighlight(gameObject);
        }

        public static void ReplaceDefaultSpriteShader(this GameObject gameObject)
        {
            ReplaceShader<SpriteRenderer>(gameObject, DefaultSpriteShader);
        }

        public static void ReplaceSpineSkeletonShader(this GameObject gameObject)
        {
            ReplaceShader<MeshRenderer>(gameObject, SpineSkeletonShader);
        }

        private static void ReplaceShader<T>(GameObject gameObject, string shaderName) where T : Renderer
        {
            foreach (var renderer in gameObject.GetComponentsInChildren<T>(true))
            {
                var material = renderer.sharedMaterial;
                if (material != null && material.shader != null && material.shader.name == shaderName)
                {
                    material.shader = Shader.Find(shaderName);
                }
            }
        }
    }
}
