/*
 * Base class for one journal content panel. Init runs once, and Load runs per chapter. Load
 * records the chapter number and its id, then starts the subclass's LoadAsync coroutine. Starting
 * a new load first disposes the previous load's future, so only the latest chapter's load keeps
 * running. Exceptions are logged as warnings along with the chapter id.
 */
using System;
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using NLog;

namespace Alsanor.Adv5.Journal
{
    public class JournalContentSubController : IDisposable
    {
        private readonly Log Log = Log.Logger<JournalContentSubController>();

        protected Future<object> loadingFuture;

        protected int chapterNumber;

        protected string chapterId;

        public virtual void Init()
        {
        }

        public virtual void Load(int chapterNumber)
        {
            this.chapterNumber = chapterNumber;
            // Both forms of the chapter are stored before LoadAsync is called, so subclasses can
            // use either one inside it.
            this.chapterId = SceneConfigExtensions.ToChapterId(this.chapterNumber);

            SafeStart(LoadAsync());
        }

        public virtual void Dispose()
        {
            loadingFuture.SafeDispose();
        }

        protected virtual IEnumerator LoadAsync()
        {
            // The default is an empty coroutine, for panels with nothing to load.
            return Coroutines.Coroutines.Empty();
        }

        private void SafeStart(IEnumerator enumerator)
        {
            loadingFuture.SafeDispose();
            loadingFuture = enumerator
                .Catch(e => Log.Warn("unable to load content for chapter {0} : [ {1} ]", chapterId, e.StackTrace))
                .Start();
        }
    }
}
