// A scene controller that reacts when the back button is pressed.
namespace Alsanor.Adv5.Services
{
    public interface IBackButtonHandler
    {
        void OnBackButton();
    }
}
