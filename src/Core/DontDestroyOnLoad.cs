/*
 * Keeps its GameObject across scene loads; SceneLoader also leaves loaded any sub-scene whose root
 * carries it.
 */
using UnityEngine;

namespace Alsanor.Adv5.Core
{
	public class DontDestroyOnLoad : MonoBehaviour
	{
		void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}
	}
}
