/*
 * Gets the server time by pinging a fixed endpoint, initialises the scheduler with it, and then
 * registers the scheduler with the life-cycle service. The first ping uses a timeout of 4. On a
 * WwwErrorException it retries once with a timeout of 7. A failure that remains is rethrown
 * wrapped: CustomNetworkException for network errors, CustomException for anything else. On
 * success, the "X-SBS-DATE" response header is parsed into a UTC DateTime, which becomes the
 * scheduler's epoch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NLog;
using UnityEngine.Networking;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;

namespace Alsanor.Adv5.Start
{
    public class InitSchedulerCommand : ICommandAsync
    {
        private const string URL = "https://api.sbs.example/ping";

        [Inject]
        public Alsanor.Adv5.Core.IScheduler Scheduler { get; set; }

        [Inject] 
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        [Inject]
        public LifeCycleService LifeCycleService { private get; set; }

        private readonly Log Log = Log.Logger<InitSchedulerCommand>();

        public IEnumerator Execute()
        {
            ErrorAnalyticsService.AddBreadcrumb("init scheduler");
            
            return Coroutines.Coroutines.OnComplete(
                Coroutines.Coroutines.ContinueWith(
                    Coroutines.Coroutines.Catch(
                        Coroutines.Coroutines.Catch(
                            Coroutines.Coroutines.ContinueWith(Coroutines.Coroutines.Empty(), () => PingSBS(4)),
                            (exception) => CatchAndRetry(exception, "2/2", 7)),
                        (exception) => HandleException(exception)),
                    (request) => ParseTimestamp(request)),
                (epoch) =>
                {
                    Scheduler.Init(epoch);
                    // Registration comes after Init, so the life-cycle service receives a
                    // scheduler that already holds the epoch.
                    LifeCycleService.RegisterService(Scheduler);
                });
        }

        private IEnumerator<UnityWebRequest> PingSBS(int timeout)
        {
            Request request = new Request(URL, RequestMethod.GET, timeout);
            return request.Send();
        }

        private DateTime ParseTimestamp(UnityWebRequest request)
        {
            string dateString = request.GetResponseHeader("X-SBS-DATE");
            // The request is disposed after the header is read and before parsing, so a parse
            // failure does not leave it open.
            request.Dispose();
            // DateTime.Parse throws if the header is missing or malformed. That happens in the
            // continuation after the Catch stages, so it is not wrapped there. ToUniversalTime
            // turns the parsed value into UTC.
            return DateTime.Parse(dateString).ToUniversalTime();
        }

        private IEnumerator<UnityWebRequest> CatchAndRetry(Exception exception, string retryCount, int timeout)
        {
            if (exception is WwwErrorException)
            {
                string msg = $"error while pinging sbs, retry {retryCount}";
                Log.Debug(msg);
                ErrorAnalyticsService.AddBreadcrumb(msg);

                return PingSBS(timeout);
            }

            // Anything other than a WwwErrorException is rethrown unchanged and reaches
            // HandleException, which wraps it as CustomException.
            throw exception;
        }

        private IEnumerator<UnityWebRequest> HandleException(Exception exception)
        {
            if (exception is WwwErrorException)
            {
                throw new CustomNetworkException(exception);
            }
            throw new CustomException(exception);
        }
    }
}
