namespace Alsanor.Adv5.Services
{
    using System.Collections.Generic;
    using Alsanor.Coroutines;
    using Alsanor.Services.AssetBundleManager;

    public static class AssetBundleResolverExtensions
    {
        // The bundle's info when the resolver knows the bundle, else none.
        public static IEnumerator<OptionalResult<IBundleInfo>> TryResolve(this IAssetBundleResolver resolver, string bundleName)
        {
            return resolver.Contains(bundleName).ContinueWith(contained => contained
                ? resolver.Resolve(bundleName).ContinueWith(OptionalResult<IBundleInfo>.Some)
                : Coroutines.Yield(OptionalResult<IBundleInfo>.None));
        }
    }
}
