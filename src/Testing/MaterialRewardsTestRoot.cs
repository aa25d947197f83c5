/*
 * Scene root holding the UI references that MaterialRewardsTestController wires up: four grant
 * buttons, a close button and the status label it rewrites after each grant.
 */
using Alsanor.Adv5.Core;
using UnityEngine.UI;
using TMPro;

namespace Alsanor.Adv5.Testing
{
    public class MaterialRewardsTestRoot : PopupSceneRoot<MaterialRewardsTestRoot, MaterialRewardsTestController>     
    {
        public Button GiveCommon;
        public Button GiveUncommon;
        public Button GiveRare;
        public Button GiveEpic;
        public Button Close;
        public TextMeshProUGUI CheatStatus;
    }
}
