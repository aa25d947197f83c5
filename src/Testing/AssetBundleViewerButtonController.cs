/*
 * Wraps a viewer button: it labels the button with its object name and forwards clicks, with the
 * view, to OnClickAction.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Testing
{
  public class AssetBundleViewerButtonController
  {
    public AssetBundleViewerButton View;
    public Action<AssetBundleViewerButton> OnClickAction;

    public AssetBundleViewerButtonController(AssetBundleViewerButton view)
    {
      View = view;
      View.Text.text = view.name;
      view.Button.onClick.AddListener(OnClick);
    }

    /// <summary>
    /// OnClickAction must be assigned before any click arrives.
    /// </summary>
    private void OnClick()
    {
      OnClickAction(View);
    }
  }
}
