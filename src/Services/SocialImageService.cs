/*
 * Downloads profile pictures with Unity's WWW, turns each one into a Sprite, and caches the
 * sprites by URL in an OrderedDictionary holding at most 50 entries. LoadPicture returns a cached
 * sprite at once or starts a download. PreloadImages runs LoadPicture for every user in parallel
 * and waits for all of them. Eviction removes the earliest-inserted entry. A cache hit does not
 * move its entry, so a sprite in constant use is still evicted once 50 newer URLs have arrived.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using UnityEngine;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Services
{
    public class SocialImageService
    {
        private readonly OrderedDictionary imageCache = new OrderedDictionary ();

        public Sprite GetCachedImage(string url)
        {
            // The OrderedDictionary key indexer gives null for a missing URL, so a cache miss
            // returns null.
            return imageCache[url] as Sprite;
        }

        public IEnumerator<Sprite> LoadPicture (string url)
        {
            var cachedSprite = GetCachedImage(url);
            if (cachedSprite != null) {
                return Coroutines.Coroutines.Yield(cachedSprite);
            }
            return StartDownload (url);
        }

        public IEnumerator PreloadImages (List<ISocialUser> users)
        {
            return users.StartAllAndAwait(user => LoadPicture(user.GetPictureUrl()));
        }

        IEnumerator<Sprite> StartDownload (string url)
        {
            var request = new WWW (url);
            return request
                .ContinueWith(() =>
                    {
                        // A failed download yields a null sprite and adds nothing to the cache.
                        if (!string.IsNullOrEmpty(request.error)) {
                            return null;
                        }
                        // The texture matches the download's size and uses RGB24, which has no
                        // alpha channel. A 100x100 picture is named profile-picture-100-100.
                        var texture = new Texture2D(request.texture.width, request.texture.height, TextureFormat.RGB24, false)
                        {
                            name = string.Format("profile-picture-{0}-{1}", request.texture.width, request.texture.height)
                        };
                        request.LoadImageIntoTexture(texture);
                        var sprite = CreateSprite(url, texture);
                        // The request is disposed only after its pixels have been copied into the
                        // texture and the sprite has been built.
                        request.Dispose();
                        return sprite;
                    });
        }

        private Sprite CreateSprite(string url, Texture2D texture)
        {
            // If two downloads of the same URL finish, the first sprite stays cached and the later
            // texture is not used; both callers receive the cached sprite.
            if (!imageCache.Contains (url)) {
                // Vector2.zero places the sprite's pivot at its bottom-left corner.
                var sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), Vector2.zero);
                imageCache.Add (url, sprite);
                // Adding a 51st distinct URL removes the earliest-inserted one, keeping the cache
                // at 50.
                if (imageCache.Count > 50) {
                    imageCache.RemoveAt (0);
                }
            }
            return imageCache [url] as Sprite;
        }
    }
}
