/*
 * Keeps the error analytics appender registered with the logger factory while this component is
 * enabled. Awake registers it, and the flag stops the OnEnable that follows from adding it a
 * second time. OnDisable removes it, so a later enable adds it back.
 */
using NLog;
using UnityEngine;

namespace Alsanor.Adv5.Services
{
	public class SBSErrorAnalyticsLogAppenderBehaviour : MonoBehaviour
	{
		private SBSErrorAnalyticsLogAppender appender;
		private bool isAppenderAdded;

		private void Awake()
		{
			appender = new SBSErrorAnalyticsLogAppender();
			LoggerFactory.AddAppender(Send);
			isAppenderAdded = true;
		}

		private void OnEnable()
		{
			if (isAppenderAdded) return;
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
			appender.Send(logger, logLevel, message);
		}
	}
}
