// The game's scene framework (Alsanor.Adv5.Core): what SceneLoader asks of a scene controller, the injection context
// a controller binds, and helpers on controllers and on scene root types (a root type's scene is named after it).
using System;
using System.Collections;
using System.Linq;
using strange.extensions.injector.api;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Alsanor.Adv5.Core
{
    public interface ISceneController : IDisposable
    {
        bool IsInitialized { get; }

        void SetSceneRoot(SceneRoot sceneRoot);

        SceneRoot GetSceneRoot();

        void SetupCanvas(int sortingOrder);

        void InitContext(IInjectionBinder binder);

        IEnumerator Init();
    }

    public interface IInjectionContext
    {
        void Bind(IInjectionBinder binder);

        void Unbind(IInjectionBinder binder);
    }

    public static class SceneControllerExtensions
    {
        public static bool HasActiveSceneRoot(this ISceneController controller)
        {
            SceneRoot root = controller.GetSceneRoot();
            return root != null && root.gameObject.activeInHierarchy;
        }

        // True when 'controller' draws above 'other' (or there is no other).
        public static bool HasHigherSortingOrder(this ISceneController controller, ISceneController other)
        {
            return other == null || SortingOrder(controller) > SortingOrder(other);
        }

        private static int SortingOrder(ISceneController controller)
        {
            SceneRoot root = controller.GetSceneRoot();
            return root != null && root.Canvas != null ? root.Canvas.sortingOrder : int.MinValue;
        }
    }

    public static class SceneTypeExtensions
    {
        public static string SceneName(this Type sceneRootType)
        {
            return sceneRootType.Name;
        }

        // The loaded scene root of that type: an active one, else the inactive root object of its scene (a popup's comes
        // on when shown).
        public static SceneRoot SceneRoot(this Type sceneRootType)
        {
            var root = (Alsanor.Adv5.Core.SceneRoot)(UnityEngine.Object.FindObjectOfType(sceneRootType)
                ?? SceneManager.GetSceneByName(sceneRootType.SceneName()).GetRootGameObjects().Select(go => go.GetComponent(sceneRootType)).FirstOrDefault(component => component != null));
            if (root == null)
            {
                throw new Exception("No scene root of type " + sceneRootType.Name + " is loaded");
            }

            return root;
        }
    }
}
