/*
 * Keeps the tracking appender registered with the logger factory while this component is enabled.
 * It uses the same Awake, OnEnable and OnDisable flag pattern, so the OnEnable after Awake doesn't
 * register it twice.
 */
using NLog;
using UnityEngine;

namespace Alsanor.Adv5.Services
{
	public class SBSTrackingLogAppenderBehaviour : MonoBehaviour 
	{
		private SBSTrackingLogAppender appender;
		private bool isAppenderAdded;

		private void Awake()
		{
			appender = new SBSTrackingLogAppender();
			LoggerFactory.AddAppender(Send);
			isAppenderAdded = true;
		}

		private void OnEnable()
		{
			if(isAppenderAdded)				return;
			LoggerFactory.AddAppender(Send);
			isAppenderAdded = true;
		}

		private void OnDisable()
		{
			LoggerFactory.RemoveAppender(Send);
			isAppenderAdded = false;
		}

		private void Send(NLog.Logger logger, LogLevel logLevel, string message)
		{
			// Passes null as the logger, because the tracking appender only reads the level and
			// the message.
			appender.Send(null, logLevel, message);
		}
	}
}
