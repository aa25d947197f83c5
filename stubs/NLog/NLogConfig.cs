// Stand-in for NLog for Unity's NLogConfig component (global namespace, as the game refers to it): on Awake it sets the
// level below which log messages are dropped.
using NLog;
using UnityEngine;

public class NLogConfig : MonoBehaviour
{
    public LogLevel logLevel = LogLevel.Debug;

    private void Awake()
    {
        LoggerFactory.globalLogLevel = logLevel;
    }
}
