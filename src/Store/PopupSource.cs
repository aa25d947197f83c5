// What opened the store popup (StorePopupController tracks it and returns there on close).
namespace Alsanor.Adv5.Store
{
    public enum PopupSource
    {
        Hud,
        StarboxPopup
    }
}
