/*
 * Scene settings for floating texts: the item prefab to clone and one colour per resource type,
 * returned by GetColorForResource.
 */
using UnityEngine;

namespace Alsanor.Adv5.Island
{
  public class FloatingTextView : MonoBehaviour
  {
      public FloatingTextItem TextPrefab;

	  [Header("Color definition:")]
	  public Color CoinColor;
	  public Color DiamondColor;
	  public Color EnergyColor;
	  public Color FlowerColor;
	  public Color CompassColor;
	  public Color SeasonalColor;
	}
}
