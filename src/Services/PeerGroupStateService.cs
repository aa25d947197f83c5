/*
 * Reads and sets the group id on a PeerGroupState passed to its constructor.
 */
using Alsanor.Services.Extensions;

namespace Alsanor.Adv5.Services
{
    public class PeerGroupStateService
    {
        private PeerGroupState state;

        public PeerGroupStateService(PeerGroupState state){
            this.state = state;
        }

        public void SetPeerGroup(string groupId) {
            state.GroupId = groupId;
        }

        public bool HasPeerGroup() {
            // A null state, or a null or empty id, means no group, and GetPeerGroupId then returns
            // an empty string.
            return state != null && !string.IsNullOrEmpty(state.GroupId);
        }

        public string GetPeerGroupId() {
            return HasPeerGroup() ? state.GroupId : string.Empty;
        }
    }
}
