// Which camera(s) BlurController blurs.
namespace Alsanor.Adv5.Core
{
    public enum BlurCamera
    {
        None,
        Isometry,
        UI,
        All
    }
}
