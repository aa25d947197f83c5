/*
 * Holds a viewer button and its label text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Testing
{
  public class AssetBundleViewerButton : MonoBehaviour
  {
    public Button Button;
    public Text Text;
  }
}
