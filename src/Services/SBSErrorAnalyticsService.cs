/*
 * Adapts the shared error analytics library to the game's IErrorAnalyticsService. Init starts the
 * library with the current environment's game id and a host object. The Report methods send
 * entries to SBSErrorReporter at a fixed severity and echo them to the Unity console. Breadcrumbs
 * are dropped until the library reports itself initialized, so Init must run first for them to be
 * kept.
 */
using System;
using System.Collections.Generic;
using NLog;
using Alsanor.Services.ErrorAnalytics;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class SBSErrorAnalyticsService : IErrorAnalyticsService
    {
        readonly Log Log = Log.Logger<SBSErrorAnalyticsService>();

        const string GameObjectName = "ErrorAnalyticsHost";

        public SBSErrorAnalyticsService()
        {
        }

        public void Init()
        {
            Alsanor.Services.ErrorAnalytics.ErrorAnalytics.Init(
                AppEnvironment.GetCurrent().SBSGameId,
                50,
                false,
                SDKHostUtil.CreateHost(GameObjectName),
                false);
            // Recorded only if the library already reports itself initialized at this point.
            AddBreadcrumb("init EA");
        }

        public bool IsInitialized()
        {
            return Alsanor.Services.ErrorAnalytics.ErrorAnalytics.isInitialized;
        }

        public void UpdateUserInfo(string deviceId, string userId)
        {
            Alsanor.Services.ErrorAnalytics.ErrorAnalytics.UpdateSbsInfo(deviceId, userId);
        }

        public void AddBreadcrumb(string breadcrumb)
        {
            if (IsInitialized()) {
                // Each breadcrumb is prefixed with its UTC time, so the trail can be ordered.
                string breadcrumbString = $"[{DateTime.UtcNow}] {breadcrumb}";
                Log.Info("add breadcrumb: {0}", breadcrumbString);
                Alsanor.Services.ErrorAnalytics.ErrorAnalytics.AddBreadcrumb(breadcrumbString);
            }
        }

        public void NotifyStart()
        {
            Alsanor.Services.ErrorAnalytics.ErrorAnalytics.NotifyStart();
        }

        public void ReportException(Exception exception)
        {
            // Any exception is sent as Fatal, with its message and stack trace.
            SBSErrorReporter.Log(ErrorAnalytics.LogSeverity.Fatal, exception.Message, exception.StackTrace);
            Debug.LogErrorFormat("{0}\n{1}", exception.Message, exception.StackTrace);
        }

        public void ReportNetworkError(CustomNetworkException exception)
        {
            // Network errors go out as warnings and carry the exception's metadata.
            SBSErrorReporter.Log(ErrorAnalytics.LogSeverity.Warning, exception.Message, exception.StackTrace, exception.Metadata);
            Debug.LogWarningFormat("{0}\n{1}", exception.Message, exception.StackTrace);
        }

        public void ReportWarning(string message, Dictionary<string, object> metadata = null)
        {
            // Plain warnings have no stack trace, so an empty string is sent in its place;
            // metadata may be null.
            SBSErrorReporter.Log(ErrorAnalytics.LogSeverity.Warning, message, string.Empty, metadata);
            Debug.LogWarningFormat("{0}", message);
        }
    }
}
