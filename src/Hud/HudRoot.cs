/*
 * Scene root listing the HUD groups that HudController can show.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Hud
{
	public class HudRoot : SceneRoot<HudRoot, HudController>
	{
		public HudGroup[] Groups;
	}
}
