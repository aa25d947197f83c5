// The game's photobook config service: photos by id, the photos of each character available up to a chapter,
// and the order cards are collected in: first one photo of every character, then the others, in config order.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Services
{
    public class PhotoConfigService
    {
        private List<PhotoConfig> photos;
        private Dictionary<string, PhotoConfig> configs;

        public Dictionary<string, List<PhotoConfig>> AvailablePhotoConfigs { get; private set; }

        public IEnumerable<PhotoConfig> FirstPhotos
        {
            get { return photos.GroupBy(photo => photo.CharacterId).Select(group => group.First()); }
        }

        public IEnumerable<PhotoConfig> OtherPhotos
        {
            get { return photos.Except(FirstPhotos); }
        }

        public void Init(JSONNode json)
        {
            Init(JsonConvert.DeserializeObject<List<PhotoConfig>>(json.Unwrap()["photos"].ToString()));
        }

        public void Init(List<PhotoConfig> photos)
        {
            this.photos = photos;
            configs = photos.ToDictionary(photo => photo.PhotoId);
            AvailablePhotoConfigs = new Dictionary<string, List<PhotoConfig>>();
        }

        // The photo with the id, or null (no id, or one not configured).
        public PhotoConfig GetConfig(string photoId)
        {
            PhotoConfig config = null;
            return photoId != null && configs.TryGetValue(photoId, out config) ? config : null;
        }

        public string GetCharacterIdFromPhoto(string photoId)
        {
            return GetConfig(photoId)?.CharacterId;
        }

        public void UpdateAvailablePhotoConfigs(int latestChapterNumber)
        {
            AvailablePhotoConfigs = photos
                .Where(photo => photo.ChapterNumber <= latestChapterNumber)
                .GroupBy(photo => photo.CharacterId)
                .ToDictionary(group => group.Key, group => group.ToList());
        }
    }
}
