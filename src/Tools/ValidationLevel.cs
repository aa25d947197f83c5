// Severity of a scene validation finding (SceneValidator.CheckIfValid).
namespace Alsanor.Adv5.Tools
{
    public enum ValidationLevel
    {
        Warning,
        Error
    }
}
