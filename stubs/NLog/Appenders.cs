// Stand-in for NLog for Unity's appender components (global namespace, as the game adds them): the debug appender
// passes every log message on to Unity's Debug.Log while enabled; the socket appenders have no socket here and send nothing.
using NLog;
using UnityEngine;

public class DebugLogAppender : MonoBehaviour
{
    private void OnEnable()
    {
        LoggerFactory.AddAppender(Write);
    }

    private void OnDisable()
    {
        LoggerFactory.RemoveAppender(Write);
    }

    private void Write(NLog.Logger logger, LogLevel logLevel, string message)
    {
        var line = "[" + logLevel.ToString().ToUpperInvariant() + "] " + logger.name + ": " + message;
        if (logLevel == LogLevel.Error)
        {
            Debug.LogError(line);
        }
        else if (logLevel == LogLevel.Warn)
        {
            Debug.LogWarning(line);
        }
        else
        {
            Debug.Log(line);
        }
    }
}

public class SOSMaxSocketAppender : MonoBehaviour
{
    private void Awake()
    {
        Debug.Log("SOSMaxSocketAppender: no socket in this build, log messages are not sent");
    }
}

public class ServerSocketAppender : MonoBehaviour
{
    private void Awake()
    {
        Debug.Log("ServerSocketAppender: no socket in this build, log messages are not sent");
    }
}
