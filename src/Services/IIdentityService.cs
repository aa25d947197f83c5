// Links the backend user with a Facebook identity (Mobile/WebGL variants); mergeHandler picks between two game states.
using System;
using System.Collections.Generic;
using Alsanor.Services.Identity;

namespace Alsanor.Adv5.Services
{
    public interface IIdentityService
    {
        void Init();
        IEnumerator<IdentityResult> AssociateWithFacebook(Func<string, string, IEnumerator<string>> mergeHandler);
    }
}
