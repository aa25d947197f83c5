// Signs the player in to the backend at start (SBSAuthenticator, WebGLAuthenticator).
using System.Collections;

namespace Alsanor.Adv5.Services
{
    public interface IAuthenticator
    {
        IEnumerator Authenticate();
    }
}
