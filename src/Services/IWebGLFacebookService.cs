// The WebGL Facebook service's extra: the auth data the landing page passed in.
namespace Alsanor.Adv5.Services
{
    public interface IWebGLFacebookService
    {
        LandingPageConfig ReadAuthData();
    }
}
