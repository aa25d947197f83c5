/*
 * Instantiates the rewards and materials sprite library prefabs and wraps each one in a
 * SpriteLibraryController. Both controllers go to the reward controller factory, rewards first and
 * materials second, matching the factory's parameter order.
 */
using UnityEngine;
 using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Start
{
    public class InitRewardFactoryCommand : ICommand
    {
        private readonly SpriteLibrary rewardsSpritePrefab;
        private readonly SpriteLibrary materialsSpritePrefab;

        public InitRewardFactoryCommand(SpriteLibrary rewardsSpritePrefab, SpriteLibrary materialsSpritePrefab)
        {
            this.rewardsSpritePrefab = rewardsSpritePrefab;
            this.materialsSpritePrefab = materialsSpritePrefab;
        }

        [Inject]
        public RewardControllerFactory RewardControllerFactory { private get; set; }

        [Inject] 
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        public void Execute()
        {
            ErrorAnalyticsService.AddBreadcrumb("init reward factory");
            
            // rewards
            var rewardsAtlasGameObject = Object.Instantiate(rewardsSpritePrefab);
            // Unlike the background camera and event system commands, this command looks up no
            // existing object first. Every run instantiates fresh copies of both libraries.
            var rewardsSpriteLibraryController = new SpriteLibraryController(rewardsAtlasGameObject);
            
            // materials
            var materialsAtlasGameObject = Object.Instantiate(materialsSpritePrefab);
            var materialsSpriteLibraryController = new SpriteLibraryController(materialsAtlasGameObject);

            RewardControllerFactory.Init(rewardsSpriteLibraryController, materialsSpriteLibraryController);
        }
    }
}
