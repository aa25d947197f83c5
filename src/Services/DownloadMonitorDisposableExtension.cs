/*
 * Swaps a non-null monitor's progress callback for a no-op, silencing later progress reports.
 */
using Alsanor.Services.AssetBundleManager;

namespace Alsanor.Adv5.Services {
  public static class DownloadMonitorDisposableExtension {
    public static void SafeDispose(this DownloadMonitor monitor) {
      if (monitor != null) {
        monitor.OnProgress = (a, b) => { };
      }
    }
  }
}
