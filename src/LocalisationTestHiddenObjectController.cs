/*
 * Shows the hidden object items of one scene page by page, each with its localised name and
 * sprite, to check the scene's localisation. Init loads the scene bundle and the chapter's item
 * locales together and swaps the scene locales in. It then reads the item transforms under
 * "Scene_Root" and shows page 0. The previous and next handlers share the page field and the item
 * list, clamping the page and redrawing the slots. Close shows the loading screen and loads the
 * island scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alsanor.Foundation.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HiddenObject;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Coroutines = Alsanor.Coroutines.Coroutines;
using Debug = UnityEngine.Debug;

public class LocalisationTestHiddenObjectController : SceneController<LocalisationTestHiddenObjectController,
    LocalisationTestHiddenObjectRoot>
{
    private int page;
    /// <summary>
    /// Stays null until SetupHiddenObjectItems runs after loading, so paging depends on Init having
    /// finished.
    /// </summary>
    private List<Transform> hiddenObjectItems;

    [Inject]
    public AssetBundleService AssetBundleService { private get; set; }
    [Inject]
    public SceneConfigService SceneConfigService { private get; set; }

    [Inject]
    public LoadingController LoadingController { private get; set; }

    public IEnumerator Init(string scene)
    {
        InitListeners();
        SceneConfig config = SceneConfigService.GetConfig(scene);

        // Both loads are collected to run together; the second one replaces the scene locales with
        // the JSON loaded for CurrentBundleLocale.
        List<IEnumerator> tasks = new List<IEnumerator>
        {
            AssetBundleService.LoadScene(
                config.SceneAssetBundleName(),
                config.SceneId,
                true
            ),

            AssetBundleService.LoadLocalisation(
                    config.ChapterLocalesAssetBundleName(),
                    config.LocalesHiddenObjectSceneItemsAssetName(LocalisationService.CurrentBundleLocale))
                .ContinueWith((JSONNode json) => LocalisationService.ReplaceSceneLocales(json))
        };

        // The item list and first page are built only after both tasks end, because "Scene_Root"
        // is in the loaded scene and the names need the replaced locales.
        return Coroutines.StartAllAndAwait(tasks, func => func)
            .ContinueWith(() =>
            {
                SetupHiddenObjectItems();
                UpdateNamesAndImages(0);

                return base.Init();
            });
    }

    private void InitListeners()
    {
        SceneRoot.PreviousButton.onClick.AddListener(OnPreviousButton);
        SceneRoot.NextButton.onClick.AddListener(OnNextButton);
        SceneRoot.CloseButton.onClick.AddListener(OnCloseButton);
    }

    private void OnPreviousButton()
    {
        SetPage(page - 1);
        UpdateNamesAndImages(page);
    }

    private void OnNextButton()
    {
        SetPage(page + 1);
        UpdateNamesAndImages(page);
    }

    private void OnCloseButton()
    {
        // StartAndCatch starts the chain, which displays the loading screen first and then loads
        // the island scene.
        LoadingController.Display()
                         .ContinueWith(
                             () => SceneLoader.Load<IslandController>(typeof (IslandRoot)))
                         .StartAndCatch();
    }

    private void SetPage(int page)
    {
        // The upper bound is the last page holding any item: 25 items and 10 name views give (25 -
        // 1) / 10 = 2, and no items gives 0 by integer division.
        this.page = Mathf.Clamp(page, 0, (hiddenObjectItems.Count - 1) / SceneRoot.ItemNameViews.Count);
    }

    private void SetupHiddenObjectItems()
    {
        GameObject sceneRoot = GameObject.Find("Scene_Root");
        hiddenObjectItems = sceneRoot.transform.GetComponentsInFirstChildren<Transform>();
    }

    /// <summary>
    /// Slot i shows item page * slotCount + i, so page 2 with 10 slots uses items 20 to 29, and
    /// slots past the end of the list are hidden. ItemImages needs at least as many entries as
    /// ItemNameViews.
    /// </summary>
    private void UpdateNamesAndImages(int page)
    {
        for (int index = 0; index < SceneRoot.ItemNameViews.Count; index++)
        {
            ItemNameView nameView = SceneRoot.ItemNameViews[index];
            Image image = SceneRoot.ItemImages[index]; 
            int itemIndex = page * SceneRoot.ItemNameViews.Count + index;

            bool itemFound = itemIndex < hiddenObjectItems.Count;
            nameView.gameObject.SetActive(itemFound);
            image.gameObject.SetActive(itemFound);

            if (!itemFound)
                continue;

            Transform hoItem = hiddenObjectItems[itemIndex];
            nameView.NameText.text = LocalisationService.GetHOItemName(hoItem.name);
            image.sprite = GetSprite(hoItem);
            image.preserveAspect = true;
        }
    }

    /// <summary>
    /// Returns the sprite of the first SpriteRenderer named exactly "item" on the item or its
    /// children, or null if none matches.
    /// </summary>
    private Sprite GetSprite(Transform hiddenObjectItem)
    {
        return hiddenObjectItem.GetComponentsInChildren<SpriteRenderer>()
                               .Where(t => t.name == "item")
                               .Select(renderer => renderer.sprite)
                               .FirstOrDefault();
    }
}
