using System;
using System.Collections.Generic;

namespace Alsanor.Adv5.Services {
  /// <summary>
  /// Provides a container to transfer values from asynchronous operations using coroutines.
  /// 
  /// The value this object contains is only valid if there's no Exception.
  ///  </summary>
  public class DownloadFuture<T> where T : class {
    private T value;

    public T Value {
      get {
        if (Exception != null) {
          throw Exception;
        }

        // Null means still running, so a null result never completes.
        if (value == null) {
          throw new Exception("DownloadFuture is still running");
        }

        return value;
      }
      set { this.value = value; }
    }

    public Exception Exception { get; set; }

    public bool Faulted => Exception != null;
    public bool IsRunning => value == null && !Faulted;
    
    /// <summary>
    /// A future for you to coroutine.
    /// </summary>
    public IEnumerator<DownloadFuture<T>> WaitFor() {
      // Yields null each step until a value or Exception is set, then yields this future last.
      while (IsRunning) {
        yield return null;
      }

      yield return this;
    }
  }
}
