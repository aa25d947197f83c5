/*
 * Pause view root paired with HiddenObjectPauseController.
 */
using Alsanor.Adv5.Shared;

namespace Alsanor.Adv5.HiddenObject {

    public class HiddenObjectPauseRoot : PauseRoot<HiddenObjectPauseRoot, HiddenObjectPauseController> {

    }
}
