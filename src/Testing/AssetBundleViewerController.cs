/*
 * Downloads asset bundles from a list of URLs, one after another, and displays their contents for
 * inspection. The download button starts a coroutine on the view. For each URL it waits for the
 * cache, loads the bundle from the cache or the network, and logs its asset names. It then either
 * opens the bundle's first scene additively or loads all its assets and shows them. Sprites and
 * textures become cards, audio clips and text assets become buttons, and other assets are
 * instantiated under the view.
 */
using System;
using System.Collections;
using System.IO;
using Alsanor.Adv5.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Alsanor.Adv5.Testing
{
    public class AssetBundleViewerController
    {
        private readonly AssetBundleViewer view;

        private string currentBundleName;

        public AssetBundleViewerController(AssetBundleViewer view)
        {
            this.view = view;
        }

        public void Init()
        {
            view.DownloadButton.onClick.AddListener(OnDownload);
        }

        private void OnDownload()
        {
            // The coroutine runs on the view, so it stops if the view's GameObject is disabled or
            // destroyed.
            view.StartCoroutine(DownloadAll());
        }

        private IEnumerator DownloadAll()
        {
            foreach (string url in view.DownloadUrls)
            {
                // Yielding the nested enumerator makes the downloads run in order, each ending
                // before the next starts.
                yield return DownloadAndCache(url);
            }
        }

        private IEnumerator DownloadAndCache(string url)
        {
            // LoadFromCacheOrDownload needs the cache to be ready, so this waits one frame at a
            // time.
            while (!Caching.ready)
            {
                yield return null;
            }

            // With version 0, a cached copy of this URL at version 0 is reused instead of being
            // downloaded again.
            using (WWW www = WWW.LoadFromCacheOrDownload(url, 0))
            {
                yield return www;

                // Any non-empty error text is treated as a failed download.
                if (!www.error.IsNullOrEmpty())
                {
                    throw new Exception("WWW download had an error:" + www.error);
                }

                AssetBundle bundle = www.assetBundle;
                foreach (string aName in bundle.GetAllAssetNames())
                {
                    Debug.Log(aName);
                }

                if (bundle.isStreamedSceneAssetBundle)
                {
                    yield return LoadScene(bundle);
                }

                else
                {
                    yield return LoadAssets(bundle);
                }

                // Unload(false) frees the bundle but keeps the assets already loaded from it, so
                // the cards and buttons shown stay valid.
                bundle.Unload(false);
            }
        }

        private IEnumerator LoadScene(AssetBundle bundle)
        {
            string[] scenePath = bundle.GetAllScenePaths();
            // Only the first scene in the bundle is loaded, and additive mode keeps the viewer
            // scene open.
            string scene = Path.GetFileNameWithoutExtension(scenePath[0]);
            yield return SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);

            GameObject[] rootObjs = SceneManager.GetSceneByName(scene)
                               .GetRootGameObjects();
            rootObjs.ForEach(root => root.ReplaceDefaultSpriteShader());
        }

        private IEnumerator LoadAssets(AssetBundle bundle)
        {
            AssetBundleRequest bundleRequest = bundle.LoadAllAssetsAsync();
            yield return bundleRequest;
            // Set before InstantiateAll because InstantiateSprite reads it for card labels.
            currentBundleName = bundle.name;
            InstantiateAll(bundleRequest.allAssets);
        }

        /// <summary>
        ///     Instatiates the assets with the right type.
        /// </summary>
        /// <param name="allAssets">All assets.</param>
        private void InstantiateAll(Object[] allAssets)
        {
            // Sprites can share a texture; this list keeps each texture once so it is shown a
            // single time after all assets, besides any Texture2D assets shown directly.
            var uniqueTextures = new System.Collections.Generic.List<Texture2D>();
            foreach (Object asset in allAssets)
            {
                if (asset is Texture2D)
                {
                    InstantiateTexture(asset as Texture2D);
                }
                else if (asset is Sprite)
                {
                    var sprite = asset as Sprite;
                    // Sprite sizes come from bounds in world units, while InstantiateTexture
                    // passes sizes in pixels.
                    InstantiateSprite(sprite, sprite.bounds.size.x, sprite.bounds.size.y);
                    if (!uniqueTextures.Contains(sprite.texture))
                    {
                        uniqueTextures.Add(sprite.texture);
                    }
                }
                else if (asset is AudioClip)
                {
                    InstantiateAudioClip(asset as AudioClip);
                }
                else if (asset is TextAsset)
                {
                    InstantiateTextAsset(asset as TextAsset);
                }
                else
                {
                    Object.Instantiate(asset, view.transform);
                }
            }

            foreach (var tex in uniqueTextures)
            {
                InstantiateTexture(tex);
            }
        }

        /// <summary>
        ///     Instatiates the texture.
        /// </summary>
        /// <param name="tex">Tex.</param>
        private void InstantiateTexture(Texture2D tex)
        {
            // The sprite covers the whole texture with its pivot at the centre; a 256 by 128
            // texture gives a card at least 256 wide and 228 tall.
            InstantiateSprite(Sprite.Create(tex,
                    new Rect(0, 0, tex.width, tex.height),
                    Vector2.one*.5f),
                tex.width,
                tex.height);
        }

        /// <summary>
        ///     Instatiates the sprite.
        /// </summary>
        /// <param name="sprite">Sprite.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        private void InstantiateSprite(Sprite sprite, float width, float height)
        {
            AssetBundleViewerCard card = Object.Instantiate(view.CardPrefab);
            card.gameObject.transform.SetParent(view.Canvas);
            card.gameObject.transform.localPosition = Vector3.zero;
            card.Image.sprite = sprite;
            card.Image.SetNativeSize();

            // The card is set 100 taller than its image.
            card.LayoutElement.minHeight = height + 100;
            card.LayoutElement.minWidth = width;
            card.ImageLayoutElement.minHeight = height;
            card.ImageLayoutElement.minWidth = width;
            card.Text.text = $"{sprite.name} : [{currentBundleName}]";
            card.gameObject.SetActive(true);
        }

        /// <summary>
        ///     Instatiates the audio clip.
        /// </summary>
        /// <param name="audioClip">Audio clip.</param>
        private void InstantiateAudioClip(AudioClip audioClip)
        {
            AssetBundleViewerButtonController button = CreateButton(audioClip.name);
            // Each button gets its own AudioSource, so a click plays that button's clip.
            var source = button.View.gameObject.AddComponent<AudioSource>();
            source.clip = audioClip;

            button.OnClickAction = buttonView => { buttonView.GetComponent<AudioSource>().Play(); };
        }

        /// <summary>
        ///     Instatiates a text asset as a clickable button which open a text file containing the text asset.
        /// </summary>
        /// <param name="textAsset">Text asset.</param>
        private void InstantiateTextAsset(TextAsset textAsset)
        {
            AssetBundleViewerButtonController button = CreateButton(textAsset.name);

            button.OnClickAction = buttonView =>
            {
                CreateAndOpenText(textAsset);
            };

        }

        /// <summary>
        ///     Creates a temp file with the content of the passed TextAsset and opens it. 
        /// </summary>
        /// <param name="textAsset"></param>
        private void CreateAndOpenText(TextAsset textAsset)
        {
            // The text is written to a new temp file, which is opened through a file URL.
            string path = Path.GetTempFileName();
            Debug.Log("creating file " + path);
            File.WriteAllText(path, textAsset.text);
            Application.OpenURL("file://" + path);
        }

        /// <summary>
        ///     Creates a button prefab with the given name.
        /// </summary>
        /// <param name="name">Name.</param>
        private AssetBundleViewerButtonController CreateButton(string name)
        {
            // The button object takes the asset's name, and the returned controller wraps this new
            // view.
            AssetBundleViewerButton buttonView = Object.Instantiate(view.ButtonPrefab);
            buttonView.transform.SetParent(view.Canvas);
            buttonView.gameObject.SetActive(true);
            buttonView.name = name;
            return new AssetBundleViewerButtonController(buttonView);
        }
    }
}
