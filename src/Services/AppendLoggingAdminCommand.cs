/*
 * Reinstalls the four log appender components on the logger GameObject. If that object is not
 * found, nothing changes and the command still succeeds.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Alsanor.Adv5.Start;

namespace Alsanor.Adv5.Services
{
	public class AppendLoggingAdminCommand : AdminToolCommand
	{
		protected override void DoExecute()
		{
			GameObject loggerGameObject = GameObject.Find(InitLoggerCommand.GameObjectName);

			if (loggerGameObject != null)
			{
				Add<DebugLogAppender>(loggerGameObject);
				Add<SOSMaxSocketAppender>(loggerGameObject);
				Add<ServerSocketAppender>(loggerGameObject);
                Add<SBSTrackingLogAppenderBehaviour>(loggerGameObject);
            }
		}
		
		void Add<T>(GameObject gameObject) where T : MonoBehaviour
		{
			T logAppender = gameObject.GetComponent<T>();
			if (logAppender != null)
			{
				// Object.Destroy takes effect at the end of the frame, so the old and the new
				// appender briefly exist side by side.
				Object.Destroy(logAppender);
			}

			gameObject.AddComponent<T>();
		}
	}
}
