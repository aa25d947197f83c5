/*
 * Registers the hidden object scene's per-scene services as singletons with the injection binder,
 * so every consumer within one scene shares a single instance of each. Unbind removes the same
 * eight bindings, so a later scene gets fresh instances.
 */
using strange.extensions.injector.api;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.HiddenObject {

	public class HiddenObjectContext: IInjectionContext {

		public void Bind(IInjectionBinder binder){
			binder.Bind<HiddenObjectSession>().ToSingleton();
			binder.Bind<HiddenObjectSceneGestureController>().ToSingleton();
			binder.Bind<SceneScoring>().ToSingleton();
			binder.Bind<SceneChestPicker>().ToSingleton();
			binder.Bind<ChestsSpriteLibraryController>().ToSingleton();
			binder.Bind<BonusBarViewController>().ToSingleton();
			binder.Bind<HintButtonViewController>().ToSingleton();
			binder.Bind<DrawerViewContoller>().ToSingleton();
		}

	    public void Unbind(IInjectionBinder binder) {
		    binder.Unbind<HiddenObjectSession>();
		    binder.Unbind<HiddenObjectSceneGestureController>();
		    binder.Unbind<SceneScoring>();
		    binder.Unbind<SceneChestPicker>();
		    binder.Unbind<BonusBarViewController>();
		    binder.Unbind<HintButtonViewController>();
		    binder.Unbind<DrawerViewContoller>();
		    binder.Unbind<ChestsSpriteLibraryController>();
	    }
	}
}
