/*
 * Extension that writes the given value straight to the component's AnimationSpeedReduction
 * member.
 */
namespace Alsanor.Adv5.Core
{
    public static class SpriteEffectFactoryExtensions
    {
        public static void ChangeAnimationSpeed(this _2dxFX_Shiny_Reflect self, float speed)
        {
            self.AnimationSpeedReduction = speed;
        }
    }
}
