/*
 * Detects unclean app exits with a PlayerPrefs session marker. At startup,
 * CheckOldAndSetNewSessionMarker treats a marker still present from the previous run as an
 * unhandled crash and stores that time as a Unix timestamp string. If there is no marker, it sets
 * one. EndSession deletes it, so a run that calls it leaves nothing to report.
 */
using System;
using NLog;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
	/// <summary>
	/// Crash report service saves the last unhandled app crash timestamp in PlayerPrefs.
	/// </summary>
	public class CrashReportService
	{
		private readonly Log Log = Log.Logger<CrashReportService>();

		public void CheckOldAndSetNewSessionMarker(DateTime utcNow)
		{
			// On WebGL no marker is read or written, so no crash is ever recorded there.
			if (Application.platform == RuntimePlatform.WebGLPlayer)
			{
				return;
			}
			
			Log.Debug("last crash reported: {0}", GetLastUnhandledCrash());
			if (HasOpenSession())
			{
				Log.Warn("open session detected {0}", utcNow);
				// The marker is left in place here, so the current session stays marked as open
				// until EndSession runs.
				SetLastUnhandledCrash(utcNow);
			}
			else
			{
				Log.Debug("start session.");
				SetSessionMarker();
			}
		}

		public void EndSession()
		{
			Log.Debug("end session.");
			RemoveSessionMarker();
		}

		public DateTime GetLastUnhandledCrash()
		{
			if (PlayerPrefs.HasKey(PlayerPrefsConstants.LastUnhandledCrash))
			{
				return DateTimeExtension.FromUnixTimestamp(long.Parse(PlayerPrefs.GetString(PlayerPrefsConstants.LastUnhandledCrash)));
			}
			// DateTime.MinValue stands for "no crash recorded yet".
			return DateTime.MinValue;
		}

		private bool HasOpenSession()
		{
			return PlayerPrefs.HasKey(PlayerPrefsConstants.SessionMarker);
		}

		private void SetSessionMarker()
		{
			PlayerPrefs.SetInt(PlayerPrefsConstants.SessionMarker, 1);
		}

		private void RemoveSessionMarker()
		{
			PlayerPrefs.DeleteKey(PlayerPrefsConstants.SessionMarker);
		}

		private void SetLastUnhandledCrash(DateTime utcNow)
		{
			PlayerPrefs.SetString(PlayerPrefsConstants.LastUnhandledCrash, utcNow.ToUnixTimestamp().ToString());
		}
	}
}
