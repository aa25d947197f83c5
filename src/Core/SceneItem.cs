/*
 * Holds the parts of an interactive scene object and adds extension methods that show or hide it,
 * toggle its collider, test its subtype, and compare items by sprite size and sorting order.
 * Methods that read Item or Collider expect those fields assigned, except IsActiveItem, which
 * checks the collider first.
 */
using UnityEngine;

namespace Alsanor.Adv5.Core
{
  public class SceneItem : MonoBehaviour
  {
    [Header("Default")]
    public GameObject Root;
	  public GameObject Cover;
    public GameObject Item;
	  public GameObject Cast;
    public GameObject Origin;
    public Collider2D Collider;
	  public int DefaultSortingOrder;
  }
  
  public static class SceneItemBaseExtensions
  {
    public static void Display(this SceneItem item)
    {
      item.gameObject.SetActive(true);
    }

    public static void Hide(this SceneItem item)
    {
      item.gameObject.SetActive(false);
    }

    public static void DisableCollider(this SceneItem item)
    {
      item.Collider.enabled = false;
    }

    public static void EnableCollider(this SceneItem item)
    {
      item.Collider.enabled = true;
    }

    public static bool IsClue(this SceneItem item)
    {
      return item is HiddenObject.HiddenObjectClueItem;
    }
    
    public static bool IsHiddenObjectItem(this SceneItem item)
    {
      return item is HiddenObject.HiddenObjectSceneItem;
    }

    public static bool IsActiveItem(this SceneItem item)
    {
      // Unity's boolean conversion makes a missing or destroyed collider count as inactive.
      return item.Collider && item.Collider.isActiveAndEnabled;
    }
    
    public static float GetItemScaleFactor(this SceneItem item, float maxItemSize)
    {
      var itemBounds = item.Item.GetComponent<SpriteRenderer>().bounds;
      float largestSideOfItem = Mathf.Max(itemBounds.size.x, itemBounds.size.y);
      // Capped at 1 so items are only shrunk: maxItemSize 2 with a 4-unit tall sprite gives 0.5, a
      // 1-unit sprite gives 1.
      return Mathf.Min(1, maxItemSize / largestSideOfItem);
    }
    
    public static bool IsBehind(this SceneItem item, SceneItem otherItem)
    {
      // Equal sorting orders count as not behind.
      return otherItem.Item.GetComponent<SpriteRenderer>().sortingOrder > item.Item.GetComponent<SpriteRenderer>().sortingOrder;
    }
  }
}
