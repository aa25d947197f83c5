/*
 * Applies the rules for Facebook connect reminders and counters to one FacebookState passed to the
 * constructor, writing through its property setters. Scheduler and FacebookService are set by
 * injection after construction and must be present before the reminder or id methods run.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class FacebookStateService
    {
        private FacebookState state;

        [Inject]
        public IScheduler Scheduler { private get; set; }
        [Inject]
        public IFacebookService FacebookService { private get; set; }

        public FacebookStateService(FacebookState state){
            this.state = state;
        }

        /// <summary>
        /// Each call uses up one reminder and schedules the next for three days after
        /// Scheduler.UtcNow; for example, count 3 at day 0 becomes count 4, due at day 3.
        /// </summary>
        public void SetFacebookConnectReminder(){
            state.FbConnectReminderCount += 1;
            state.FbConnectReminder = Scheduler.UtcNow.AddDays(3);
        }

        public bool ShouldRemindFacebookConnect(){
            // Both parts must hold: the due time has passed and fewer than five reminders have
            // been set.
            return Scheduler.UtcNow >= state.FbConnectReminder && 
                state.FbConnectReminderCount < 5;
        }

        public bool ShouldShowTitleLoginScreen(){
            return state.FbConnectReminderCount < 5;
        }

        public void IncreaseFbConnectDisplayedCount(){
            state.FbConnectDisplayedCount += 1;
        }

        public int GetFbConnectDisplayedCount(){
            return state.FbConnectDisplayedCount;
        }

        public void IncreaseFbConnectClosedCount(){
            state.FbConnectClosedCount += 1;
        }

        public int GetFbConnectClosedCount(){
            return state.FbConnectClosedCount;
        }

        public void IncreaseFbConnectSuccessDisplayedCount() {
            state.FbConnectSuccessDisplayedCount += 1;
        }

        public int GetFbConnectSuccessDisplayedCount() {
            return state.FbConnectSuccessDisplayedCount;
        }

        public void SetRewardClaimed() {
            state.FbRewardAvailable = false;
        }

        public bool CanClaimFacebookReward() { 
            return state.FbRewardAvailable;
        }

        public void SetGameStateFacebookUserId(){
            state.FbUserId = FacebookService.FacebookId();
        }
    }
}
