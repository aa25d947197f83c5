/*
 * Holds a viewer card's text and image plus the layout elements for the card and image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Testing
{
  public class AssetBundleViewerCard : MonoBehaviour
  {
    public Text Text;
    public Image Image;
    public LayoutElement LayoutElement;
    public LayoutElement ImageLayoutElement;
  }
}
