/*
 * Loads the sender's profile picture asynchronously and, once it arrives, spawns a floating friend
 * picture above the given iso item with a short delay; a failed load only logs a warning.
 */
using System;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Log = NLog.Log;

namespace Features.Island.Commands
{
	public class ShowFloatingFriendCommand : ICommand
	{
		private const float Delay = 0.5f;

		private readonly IsoItemState isoItem;

		private readonly ISocialUser sender;

		private readonly Log Log = NLog.Log.Logger<ShowFloatingFriendCommand>();

		[Inject]
		public FloatingFriendController FloatingFriendController { private get; set; }

		[Inject]
		public SocialImageService SocialImageService { private get; set; }

		public ShowFloatingFriendCommand(IsoItemState isoItem, ISocialUser sender)
		{
			this.isoItem = isoItem;
			this.sender = sender;
		}

		public void Execute()
		{
			// The load runs as a coroutine through StartAndCatch, so Execute returns before the
			// picture is ready, and the position is computed inside the continuation.
			CoroutinesExtension.StartAndCatch(
				SocialImageService
					.LoadPicture(sender.GetPictureUrl())
					.ContinueWith(
						(Action<Sprite>) (userPic =>
						{
							// A null sprite is treated as a failed load, and nothing is spawned in
							// that case.
							if (userPic != null)
							{
								var position = Grid.GridToWorldPosition(isoItem.Origin);
								position += FloatingFriendController.GetItemOffsetForSize(isoItem.Config.Size);
								position.z = 0;
								FloatingFriendController.Spawn(position, userPic, Delay);
							}
							else
							{
								Log.Warn("Couldn't load Userpic !");
							}
						}))
			);
		}
	}
}
