// Tests of the rules the game's coroutine chains (Alsanor.Coroutines) rest on, run on the stand-in player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using Alsanor.Coroutines;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Alsanor.Adv5.Tests
{
    public class CoroutinesTests : IDisposable
    {
        public CoroutinesTests()
        {
            Player.Reset();
        }

        public void Dispose()
        {
            Player.Reset();
        }

        private static IEnumerator<int> Count(List<string> log, int frames)
        {
            for (int i = 1; i <= frames; i++)
            {
                log.Add("frame " + i);
                yield return i;
            }
        }

        [Fact]
        public void ChainHandsEachValueToTheNextStep()
        {
            Future<string> future = Coroutines.Coroutines.Yield(2)
                .ContinueWith(two => two * 10)
                .ContinueWith(twenty => Coroutines.Coroutines.Yield("value " + twenty))
                .Start();
            Player.Run(0.2f);

            Assert.True(future.IsCompleted);
            Assert.Equal("value 20", future.Value);
        }

        [Fact]
        public void ChainWaitsForNestedCoroutineAndWaitForSeconds()
        {
            var log = new List<string>();
            Future<object> future = Coroutines.Coroutines.Empty()
                .ContinueWith(() => Count(log, 3))
                .ContinueWith(last => log.Add("nested value " + last))
                .ContinueWith(() => Coroutines.Coroutines.Yield(new WaitForSeconds(1f)))
                .ContinueWith(() => log.Add("after wait"))
                .Start();

            Player.Run(0.5f);
            Assert.Equal(new[] { "frame 1", "frame 2", "frame 3", "nested value 3" }, log);
            Assert.False(future.IsCompleted);

            Player.Run(1f);
            Assert.Contains("after wait", log);
            Assert.True(future.IsCompleted);
        }

        [Fact]
        public void ErrorSkipsFollowingStepsAndReachesNearestCatch()
        {
            var log = new List<string>();
            Future<object> future = Coroutines.Coroutines.Empty()
                .ContinueWith(() => log.Add("first"))
                .ContinueWith(() => { throw new InvalidOperationException("boom"); })
                .ContinueWith(() => log.Add("skipped"))
                .Catch(exception => log.Add("caught " + exception.Message))
                .ContinueWith(() => log.Add("after catch"))
                .Start();
            Player.Run(0.2f);

            Assert.Equal(new[] { "first", "caught boom", "after catch" }, log);
            Assert.True(future.IsCompleted);
            Assert.Null(future.Error);
        }

        [Fact]
        public void AwaitingFailedFutureRethrows()
        {
            Future<int> failed = Coroutines.Coroutines.Yield(1)
                .ContinueWith(one => one > 0 ? throw new InvalidOperationException("lost") : one)
                .Start();
            Player.Run(0.2f);
            Assert.True(failed.IsCompleted);
            Assert.IsType<InvalidOperationException>(failed.Error);

            Exception seen = null;
            failed.Await()
                .ContinueWith(value => { })
                .Catch(exception => { seen = exception; })
                .Start();
            Player.Run(0.2f);

            Assert.Equal("lost", seen?.Message);
        }
    }
}
