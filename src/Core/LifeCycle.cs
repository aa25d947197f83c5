/*
 * Republishes Unity's per-frame Update, pause and quit callbacks as C# events, so code that is not
 * a MonoBehaviour can subscribe to them.
 */
using System;

using UnityEngine;

namespace Alsanor.Adv5.Core
{
	public class LifeCycle : MonoBehaviour
	{	
		/// <summary>
		/// Each backing event starts with an empty handler, so Invoke needs no null check even when
		/// nothing is subscribed.
		/// </summary>
		event Action onUpdate = () => {};
		event Action<bool> onApplicationPauseAction = (bool a) => {};
		event Action onApplicationQuitAction = () => {};

		public event Action OnUpdate
		{
			add{ onUpdate += value;}
			remove{ onUpdate -= value;}
		}

		public event Action<bool> OnApplicationPauseAction
		{
			add{ onApplicationPauseAction += value;}
			remove{ onApplicationPauseAction -= value;}
		}

		public event Action OnApplicationQuitAction
		{
			add{ onApplicationQuitAction += value;}
			remove{ onApplicationQuitAction -= value;}
		}

		void Update()
		{
			onUpdate.Invoke();		
		}

		void OnApplicationPause(bool isPaused)
		{
			onApplicationPauseAction.Invoke(isPaused);
		}

		void OnApplicationQuit()
		{
			onApplicationQuitAction.Invoke();
		}
	}
}
