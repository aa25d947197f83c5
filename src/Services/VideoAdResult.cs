// How showing or preloading a video ad ended (VideoAdResultExtension maps it to tracking values).
namespace Alsanor.Adv5.Services
{
    public enum VideoAdResult
    {
        Success,
        Failure,
        Cancelled,
        Timeout,
        NotNeeded
    }
}
