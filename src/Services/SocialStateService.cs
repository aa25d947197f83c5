/*
 * Owns a SocialState and builds one sub-service per sub-state, so those services and this one all
 * write into the same SocialState object. InjectionFactory must be injected before Init, which is
 * the call that creates the sub-services.
 */
using Alsanor.Services.Extensions;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class SocialStateService
    {
        SocialState state;

        [Inject]
        public InjectionFactory InjectionFactory { private get; set;}

        public FacebookStateService FacebookStateService { get; private set;}
        public GooglePlayGamesStateService GooglePlayGamesStateService { get; private set;}
        public PeerGroupStateService PeerGroupStateService { get; private set;}

        public void Init(SocialState state){
            this.state = state;
            CreateSubServices();
        } 

        void CreateSubServices(){
            // Each sub-service receives its matching sub-state through InjectionFactory.Create.
            // Calling Init again replaces all three with services over the new state.
            FacebookStateService = InjectionFactory.Create<FacebookStateService>(state.FacebookState);
            GooglePlayGamesStateService = InjectionFactory.Create<GooglePlayGamesStateService>(state.GooglePlayGamesState);
            PeerGroupStateService = InjectionFactory.Create<PeerGroupStateService>(state.PeerGroupState);
        }

        public void IncreaseMergeDisplayedCount() {
            state.MergePopupDisplayedCount += 1;
        }

        public int GetMergeDisplayedCount() {
            return state.MergePopupDisplayedCount;
        }
    }
}
