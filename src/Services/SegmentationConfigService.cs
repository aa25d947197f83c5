/*
 * Stores the segmentation config and reports the current segment; one of the Init overloads must
 * run first.
 */
using Alsanor.Adv5.Core;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class SegmentationConfigService
    {
        SegmentationConfig config;

        public SegmentationConfigService ()
        {
        }

        [System.Obsolete("remove with version 1.5.0")]
        public void Init (Alsanor.Foundation.Json.JSONNode json)
        {
            // The legacy node is unwrapped and read again as JSON text into the typed config.
            Alsanor.Foundation.Json.JSONNode node = json.Unwrap ();
            SegmentationConfig segmentationConfig = JsonConvert.DeserializeObject<SegmentationConfig>(node.ToString());
            Init (segmentationConfig);
        }

        public void Init (SegmentationConfig config)
        {
            this.config = config;
        }

        public SegmentationConfig.Segment CurrentSegment ()
        {
            // Throws before Init, because config is still null.
            return config.CurrentSegment;
        }
    }
}
