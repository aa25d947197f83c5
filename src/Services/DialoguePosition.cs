// Dialogue kinds (before/after a scene; config names them, EnumCache parses) and character places on screen,
// left to right (DialoguePositionExtensions gives their x, facing and sorting order).
namespace Alsanor.Adv5.Services
{
    public enum DialogueType
    {
        Before,
        After
    }

    public enum DialoguePosition
    {
        Left,
        LeftCenter,
        Clue,
        RightCenter,
        Right
    }
}
