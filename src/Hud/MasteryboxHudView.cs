/*
 * Mastery box HUD slot view, which uses only the shared icon and amount text.
 */
namespace Alsanor.Adv5.Hud
{
    public class MasteryboxHudView : ResourceHudView
    {
    }
}
