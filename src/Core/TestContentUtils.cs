/*
 * Stores, reads and deletes a test scene id under one PlayerPrefs key; IsInTestMode returns false
 * whatever is stored.
 */
using UnityEngine;

namespace Alsanor.Adv5.Core
{
	public static class TestContentUtils
	{
		private const string TestSceneKey = "content.test.scene.id";
		
		public static bool IsInTestMode()
		{
			return false;
		}

		public static void SelectTestScene(string sceneId)
		{
			PlayerPrefs.SetString(TestSceneKey, sceneId);
		}

		public static string TestSceneId()
		{
			return PlayerPrefs.GetString(TestSceneKey);
		}

		public static void RemoveTestScene()
		{
			PlayerPrefs.DeleteKey(TestSceneKey);
		}
	}
}
