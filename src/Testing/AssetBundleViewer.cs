/*
 * Test MonoBehaviour holding the viewer's canvas, download button, prefabs and URL list; on Awake
 * it creates a controller for itself and initialises it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Testing
{
  public class AssetBundleViewer : MonoBehaviour
  {
    public Transform Canvas;
    public Button DownloadButton;
    public AssetBundleViewerButton ButtonPrefab;
    public AssetBundleViewerCard CardPrefab;
    public List<string> DownloadUrls = new List<string>();
    private AssetBundleViewerController controller;

    private void Awake()
    {
      controller = new AssetBundleViewerController(this);
      controller.Init();
    }
  }
}
