/*
 * Test popup that grants single units of material rewards and shows the resulting coin and
 * material totals. Init wires the four grant buttons and the close button to handlers, fills the
 * status text once, then runs the base popup initialisation followed by Display(null). Each grant
 * builds a one-unit material RewardConfig, claims it through a controller made by the injected
 * factory, and then rebuilds the status line from the currency and material services, so the text
 * reflects the state right after the claim.
 */
using System.Text;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Testing
{
    public class MaterialRewardsTestController : PopupSceneController<MaterialRewardsTestController, MaterialRewardsTestRoot>     
    {
        public MaterialRewardsTestController()
        {
        }
        
        [Inject]
        public RewardControllerFactory RewardControllerFactory { private get; set; }
        
        [Inject]
        public MaterialStateService MaterialStateService { private get; set; }
        
        [Inject]
        public CurrencyStateService CurrencyStateService { private get; set; }

        public override System.Collections.IEnumerator Init()
        {
            AddButtonListener();
            // Filled before base.Init runs, so the label already holds current totals by the time
            // Display is reached.
            SetCheatStatus();
            return base.Init().ContinueWith(() => Display(null));
        }

        private void AddButtonListener()
        {
            SceneRoot.GiveCommon.onClick.AddListener(GiveCommon);
            SceneRoot.GiveUncommon.onClick.AddListener(GiveUncommon);
            SceneRoot.GiveRare.onClick.AddListener(GiveRare);
            SceneRoot.GiveEpic.onClick.AddListener(GiveEpic);
            SceneRoot.Close.onClick.AddListener(OnCloseAction);
        }

        void GiveCommon()
        {
            RewardConfig reward = new RewardConfig()
            {
                Amount = 1,
                Type = RewardType.Material,
                Id = "common",
            };

            // The claim goes through the factory-built reward controller rather than writing to
            // MaterialStateService directly; the status refresh below must come after it to show
            // the new amount.
            RewardControllerFactory.Create(reward).Claim();
            
            SetCheatStatus();
        }
        
        void GiveUncommon()
        {
            RewardConfig reward = new RewardConfig()
            {
                Amount = 1,
                Type = RewardType.Material,
                Id = "uncommon",
            };

            RewardControllerFactory.Create(reward).Claim();
            
            SetCheatStatus();
        }
        
        void GiveRare()
        {
            RewardConfig reward = new RewardConfig()
            {
                Amount = 1,
                Type = RewardType.Material,
                Id = "rare",
            };

            RewardControllerFactory.Create(reward).Claim();
            
            SetCheatStatus();
        }
        
        void GiveEpic()
        {
            RewardConfig reward = new RewardConfig()
            {
                Amount = 1,
                Type = RewardType.Material,
                Id = "epic",
            };

            RewardControllerFactory.Create(reward).Claim();
            
            SetCheatStatus();
        }

        /// <summary>
        /// Rebuilds the whole label from scratch: with 100 coins and materials common (2) and rare
        /// (1), the text becomes "$ 100 | common x 2 | rare x 1 | ", listed in the order
        /// MaterialStateService.Materials yields them.
        /// </summary>
        void SetCheatStatus()
        {
            StringBuilder textBuilder = new StringBuilder();
            
            textBuilder.AppendFormat(
                "$ {0} | ",
                CurrencyStateService.GetCurrencyStateSnapshot().Coins);

            foreach (var material in MaterialStateService.Materials)
            {
                textBuilder.AppendFormat(
                    "{0} x {1} | ",
                    material.Id,
                    material.Amount);
            }
            
            SceneRoot.CheatStatus.text = textBuilder.ToString();
        }

        protected override void OnCloseAction()
        {
            Hide();
        }
    }
}
