/*
 * Resets the logger factory and makes sure a "Logger" object exists, instantiating a config prefab
 * when none is found, and then logs "Start". The constructor chooses prefabs by app environment.
 * Outside CI, both fields hold LoggerPrefab. In CI, the default field takes LoggerDebugPrefab and
 * the WebGL field takes LoggerWebGLPrefab.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Start
{
    public class InitLoggerCommand : ICommand
    {
        public static string GameObjectName = "Logger";

        private readonly NLog.Log Log = NLog.Log.Logger<InitLoggerCommand>();
        private readonly NLogConfig defaultPrefab;
        private readonly NLogConfig webGLPrefab;

        public InitLoggerCommand(StartPrefabs startPrefabs)
        {
            defaultPrefab = AppEnvironment.GetCurrent() != AppEnvironment.CI ? startPrefabs.LoggerPrefab : startPrefabs.LoggerDebugPrefab;
            webGLPrefab = AppEnvironment.GetCurrent() != AppEnvironment.CI ? startPrefabs.LoggerPrefab : startPrefabs.LoggerWebGLPrefab;
        }

        [Inject] 
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        public void Execute()
        {
            ErrorAnalyticsService.AddBreadcrumb("init logger");
            
            NLog.LoggerFactory.Reset();

            var loggerGameObject = GameObject.Find(GameObjectName);
            // An existing Logger object is reused as it is, and no prefab is instantiated.
            if (loggerGameObject == null)
            {
                NLogConfig logger;
                logger = UnityEngine.Object.Instantiate(defaultPrefab);

                logger.name = GameObjectName;
            }
            
            Log.Info("Start");
        }
    }
}
