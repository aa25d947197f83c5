/*
 * Base card view shared by scene and journal cards: button, its label, card pointer target and
 * cell scaler.
 */
using UnityEngine.UI;

namespace Alsanor.Adv5.SceneBrowser
{
    public class SceneBrowserCard : UnityEngine.MonoBehaviour
    {
        public Button Button;
        public TMPro.TextMeshProUGUI ButtonText;
        public PointerListener CardButton;
        public Core.HorizontalCellViewScaler CellScaler;
    }
}
