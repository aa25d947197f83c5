// Error reporting as the game uses it (SBSErrorAnalyticsService): breadcrumbs, warnings and exceptions.
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public interface IErrorAnalyticsService
    {
        void Init();
        bool IsInitialized();
        void NotifyStart();
        void UpdateUserInfo(string deviceId, string userId);
        void AddBreadcrumb(string breadcrumb);
        void ReportWarning(string message, Dictionary<string, object> metadata = null);
        void ReportException(Exception exception);
        void ReportNetworkError(CustomNetworkException exception);
    }
}
