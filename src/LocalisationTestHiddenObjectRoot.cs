/*
 * Holds the views for LocalisationTestHiddenObjectController: the count of name views sets the
 * page size, images pair with name views by index, and the buttons page and close.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HiddenObject;

public class LocalisationTestHiddenObjectRoot : SceneRoot<LocalisationTestHiddenObjectRoot,
    LocalisationTestHiddenObjectController>
{
    public List<ItemNameView> ItemNameViews;
    public List<Image> ItemImages;
    public Button NextButton;
    public Button PreviousButton;
    public Button CloseButton;
}
