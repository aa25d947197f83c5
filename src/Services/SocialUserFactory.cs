/*
 * Builds the local user, peer group users and the tutorial user as coroutines. Each one first
 * resolves an avatar file path to a URL through AssetBundleService, then creates the user through
 * InjectionFactory with that URL. Display names come from LocalisationService keys. A missing
 * avatar does not fail the chain; it logs a warning and continues with an empty URL.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Services
{
	public class SocialUserFactory
	{
		private const string LocalAvatar = "june";
		private const string TutorialAvatar = "jack";
		private readonly NLog.Log Log = NLog.Log.Logger<SocialUserFactory>();
		private readonly string PeerAvatarPath = "character_avatars/{0}.png";

		private readonly List<string> PeerAvatars = new List<string>
		{
			"amelia", "bartender", "bobby", "claire", "eddie", "franny", "harry", "headmisstress", "jack", "julian",
			"mrstalbot", "mrtalbot", "sam", "stella", "viola", "virginia"
		};

		[Inject]
		public AssetBundleService AssetBundleService { private get; set; }

		[Inject]
		public LocalisationService LocalisationService { private get; set; }

		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		[Inject]
		public ConstantsConfigService ConstantsConfigService { private get; set; }

		public int PeerAvatarsCount
		{
			get { return PeerAvatars.Count; }
		}

		public int PeerNamesCount
		{
			// Read from config, not from any list in this class, so it can differ from
			// PeerAvatarsCount.
			get { return ConstantsConfigService.AnonymousPeerGroupConfig.AvailablePeerNames; }
		}

		public IEnumerator<LocalSocialUser> CreateLocalUser()
		{
			return GetPeerAvatarUrl(GetPeerAvatarPath(LocalAvatar))
				.ContinueWith(url => InjectionFactory.Create<LocalSocialUser>(url.Value));
		}

		public IEnumerator<PeerGroupUser> CreatePeerGroupUser(string sbsUserId, int avatarId, int nameId)
		{
			return CreateSocialUser<PeerGroupUser>(sbsUserId, GetPeerAvatarPath(avatarId), GetPeerName(nameId));
		}

		public IEnumerator<TutorialUser> CreateTutorialUser()
		{
			string tutorialNpcSbsId = GetTutorialNpcSbsId();
			// The localisation key embeds the environment-specific tutorial id.
			string name = LocalisationService.GetText(string.Format("visit_friends.friend.{0}", tutorialNpcSbsId));

			return CreateSocialUser<TutorialUser>(tutorialNpcSbsId, GetPeerAvatarPath(TutorialAvatar), name);
		}

		public static string GetTutorialNpcSbsId()
		{
			// Staging and CI each override this default, and any other environment keeps it.
			var tutorialNpcSbsId = "5mor7jebachu";
			var env = AppEnvironment.GetCurrent();

			if (env == AppEnvironment.Staging)
			{
				tutorialNpcSbsId = "5pndzux7exgf";
			}

			if (env == AppEnvironment.CI)
			{
				tutorialNpcSbsId = "m4br777vpmtq";
			}

			return tutorialNpcSbsId;
		}

		private IEnumerator<T> CreateSocialUser<T>(string sbsUserId, string avatar, string name) where T : ISocialUser
		{
			return GetPeerAvatarUrl(avatar).ContinueWith(url => InjectionFactory.Create<T>(sbsUserId, name, url.Value));
		}

		private IEnumerator<OptionalResult<string>> GetPeerAvatarUrl(string avatar)
		{
			return AssetBundleService.GetUrlForAsset(avatar)
				.Catch(e => HandleMissingAvatar(avatar))
				.ContinueWith(url => url.HasValue ? url : HandleMissingAvatar(avatar));
		}

		private OptionalResult<string> HandleMissingAvatar(string avatar)
		{
			Log.Warn("cannot find avatar {0}", avatar);

			return OptionalResult.Create(string.Empty);
		}

		private string GetPeerAvatarPath(int index)
		{
			// avatarId indexes the sixteen PeerAvatars. For example, 0 gives
			// character_avatars/amelia.png, and an index outside 0 to 15 throws.
			return GetPeerAvatarPath(PeerAvatars[index]);
		}

		private string GetPeerAvatarPath(string name)
		{
			return string.Format(PeerAvatarPath, name);
		}

		private string GetPeerName(int index)
		{
			// D3 pads to at least three digits, so 7 becomes peer.name.007 while 1234 stays
			// peer.name.1234.
			return LocalisationService.GetText(string.Format("peer.name.{0:D3}", index));
		}
	}
}
