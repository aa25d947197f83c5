/*
 * Combines several IAssetBundleResolver instances in the order given to Init, which must run
 * before any other call. Contains, Resolve and TryResolve first find the responsible resolver by
 * asking each one in turn whether it contains the bundle. These checks are chained as coroutines
 * so the first match wins, and the call is then handed to that resolver. URL lookups instead take
 * the first resolver that returns a non-empty result. Dependencies are always reported as an empty
 * list.
 */
namespace Alsanor.Adv5.Services
{
    using System.Collections.Generic;
    using Alsanor.Adv5.Core;
    using Alsanor.Coroutines;
    using Alsanor.Services.AssetBundleManager;
    using static Alsanor.Coroutines.Coroutines;

    public class MultiAssetBundleResolver : IAssetBundleResolver
    {
        private List<IAssetBundleResolver> resolvers;

        public MultiAssetBundleResolver()
        {

        }

        /// <summary>
        /// Replaces any earlier list with the given resolvers. GetResponsibleResolver reads index
        /// 0, so at least one resolver is needed.
        /// </summary>
        public void Init(params IAssetBundleResolver[] resolvers)
        {
            this.resolvers = new List<IAssetBundleResolver>();
            this.resolvers.AddRange(resolvers);
        }

        public IEnumerator<bool> Contains(string bundleName)
        {
            return Coroutines.ContinueWith(GetResponsibleResolver(bundleName), resolver => resolver == null ? Yield(false) : resolver.Contains(bundleName));
        }

        public IEnumerator<IBundleInfo> Resolve(string bundleName)
        {
            return Coroutines.ContinueWith(GetResponsibleResolver(bundleName), resolver => resolver.Resolve(bundleName));
        }

        public IEnumerator<OptionalResult<IBundleInfo>> TryResolve(string bundleName)
        {
            return Coroutines.ContinueWith(GetResponsibleResolver(bundleName), resolver => resolver == null ? Yield<OptionalResult<IBundleInfo>>(OptionalResult.None) : resolver.TryResolve(bundleName));
        }

        public IEnumerator<IList<string>> GetDependencies(string bundleName)
        {
            yield return new List<string>();
        }

        public string GetUrlForAsset(IBundleInfo bundleInfo, bool cached)
        {
            // Resolvers are tried in Init order, and the first non-empty URL wins. Null or empty
            // results fall through to the next resolver.
            foreach (IAssetBundleResolver resolver in resolvers)
            {
                var url = resolver.GetUrlForAsset(bundleInfo, cached);
                if (!url.IsNullOrEmpty())
                {
                    return url;
                }
            }

            return null;
        }

        public string[] GetUrlsForAsset(IBundleInfo bundleInfo, bool cached)
        {
            foreach (IAssetBundleResolver resolver in resolvers)
            {
                var urls = resolver.GetUrlsForAsset(bundleInfo, cached);
                if (!urls.IsNullOrEmpty())
                {
                    return urls;
                }
            }

            return null;
        }

        /// <summary>
        /// Starts with the first resolver's Contains check. For each further resolver it adds a
        /// step that asks that resolver only if no earlier one matched, and otherwise passes the
        /// earlier match along. With A, B, C where only B holds the bundle, A answers false, B
        /// answers true, C is never asked, and B is returned. If none match, the result is null.
        /// </summary>
        private IEnumerator<IAssetBundleResolver> GetResponsibleResolver(string bundleName)
        {
            var firstResolver = resolvers[0];
            var it = ContainsOptional(firstResolver, bundleName);

            for (int i = 1; i < resolvers.Count; i++)
            {
                // Copied into a local so each lambda captures its own resolver. The lambdas run
                // after the loop has finished, when i would equal Count.
                var nextResolver = resolvers[i];
                it = Coroutines.ContinueWith(it, possibleResolver =>
                    {
                        if (!possibleResolver.HasValue)
                        {
                            return ContainsOptional(nextResolver, bundleName);
                        }

                        return Yield(possibleResolver);
                    });
            }

            return Coroutines.ContinueWith(it, responsibleResolver => responsibleResolver.HasValue ? responsibleResolver.Value : null);
        }

        /// <summary>
        /// Turns a resolver's Contains answer into Some(resolver) or None, so the chain carries
        /// which resolver matched.
        /// </summary>
        private IEnumerator<OptionalResult<IAssetBundleResolver>> ContainsOptional(IAssetBundleResolver resolver, string bundleName)
        {
            return Coroutines.ContinueWith(
                resolver.Contains(bundleName),
                contains => contains
                    ? OptionalResult<IAssetBundleResolver>.Some(resolver)
                    : OptionalResult.None);
        }
    }
}
