/*
 * Plain data for saved layouts: IsoLayout holds one file's name, path and raw JSON text, and
 * IsoLayoutData is one placed item whose keys match those LayoutManager reads back.
 */
using Newtonsoft.Json;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Tools
{
    public class IsoLayout
    {
        public string FileName;
        public string FilePath;
        public string JsonData;
    }

    public class IsoLayoutData
    {
        [JsonProperty("x")] private int x;

        [JsonProperty("y")] private int y;

        [JsonProperty("id")] public string ItemId;

        [JsonProperty("size")] public int GridSize;

        [JsonProperty("level")] public int Level;

        [JsonProperty("connectable")] public bool IsConnectable;

        /// <summary>
        /// Ignored by the serializer, so the cell is written once, as the private "x" and "y"
        /// fields behind this property.
        /// </summary>
        [JsonIgnore]
        public IntVector Position
        {
            get => new IntVector(x, y);
            set
            {
                x = value.X;
                y = value.Y;
            }
        }
    }
}
