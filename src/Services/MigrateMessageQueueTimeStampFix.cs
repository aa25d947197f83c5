/*
 * Repairs the "visit_friends" message-queue timestamp for players whose account was created at or
 * after DateBugGotIntroduced. If the stored value has more than 16 decimal digits, it is replaced
 * with the scheduler's current time in microseconds. Values with 16 or fewer digits, older
 * accounts and states without the key are left unchanged.
 */
using System;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class MigrateMessageQueueTimeStampFix : IMigration
    {
        [Inject] public IScheduler Scheduler { private get; set; }

        public static readonly DateTime DateBugGotIntroduced = new DateTime(2017, 10, 23, 08, 00, 00, DateTimeKind.Utc);

        public void Migrate(GameState gameState)
        {
            long visitFriendUnixTimestamp;

            if (gameState.UserState.MessageQueueState.Queue.TryGetValue("visit_friends",
                out visitFriendUnixTimestamp))
            {
                bool playerRunsTheGameSinceFiveDaysOrLonger = gameState.MetaState.UserCreated >= DateBugGotIntroduced;

                bool isPivotNotifDateIncorrect = GetDigitCount(visitFriendUnixTimestamp) > 16;

                if (playerRunsTheGameSinceFiveDaysOrLonger)
                {
                    if (isPivotNotifDateIncorrect)
                    {
                        gameState.UserState.MessageQueueState.Queue["visit_friends"] =
                            Scheduler.UtcNow.ToUnixTimestampInMicroSeconds();
                    }
                }
            }
        }

        /// <summary>
        /// Counts decimal digits as floor(log10(|n|)) + 1, so 1234 gives floor(3.09) + 1 = 4. Zero
        /// is handled separately because log10(0) is negative infinity.
        /// </summary>
        private static double GetDigitCount(long number)
        {
            if (number == 0)
            {
                return 1;
            }

            if (number < 0)
            {
                number = Math.Abs(number);
            }

            return Math.Floor(Math.Log10(number) + 1);
        }
    }
}
