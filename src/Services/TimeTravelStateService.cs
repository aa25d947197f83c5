/*
 * Reads a TimeTravelState set by Init; without one it reports no time travel and 0 sessions.
 */
namespace Alsanor.Adv5.Services
{
    public class TimeTravelStateService{

        TimeTravelState state;

        public void Init(TimeTravelState state){
            this.state = state;
        }

        public bool IsTravellingInTime() {
            return state != null && state.IsTravellingInTime;
        }

        public int GetSessionCount() {
            // A stored 2 returns 3.
            return state == null ? 0 : state.SessionCount + 1;
        }
    }
}
