/*
 * Loads PSD files and turns their flat layer list into a tree of group nodes, then reads layer
 * pixels into Unity colors for PNG export and sprite pivots. CreateGraph must run after
 * CreateAndLoad, since it reads the loaded layer records. The pixel helpers decode a layer's
 * merged channel bytes, flip the rows into Unity's bottom-up order and hand the result to a
 * texture.
 */
using System.Collections.Generic;
using PsdParser;
using UnityEngine;

namespace Alsanor.Adv5.Tools
{
	public static class PSDExtensions 
	{
		public static PSD CreateAndLoad(this string file)
		{
			var psd = new PSD();
			psd.loadHeader(file);
			psd.loadData();
			return psd;
		}

        /// <summary>
        /// Walks the layers from the last index to the first, keeping a stack of open groups: a
        /// group layer opens a node, a plain layer joins the node on top, and a name starting with
        /// a closing marker pops the top node and attaches it to the one beneath. The root has no
        /// layer, and a group joins its parent only when its closing marker is reached.
        /// </summary>
        public static PSDGraphNode CreateGraph(this PSD psd)
		{
            int index = psd.layerInfo.layers.Length - 1;
            var root = new PSDGraphNode();
            root.Layer = null;

            var stack = new Stack<PSDGraphNode>();
            stack.Push(root);

            for (; index >= 0; index--)
            {
                var layer = psd.layerInfo.layers[index];

                var current = new PSDGraphNode();
                current.Layer = layer;

                if (layer.IsLayerGroup())
                {
                    stack.Push(current);
                }
                else if (layer.IsPlainLayer())
                {
                    var child = current;
                    var parent = stack.Peek();

                    AddChild(parent, child);
                }

                if (layer.name.StartsWith("</Layer group>") || layer.name.StartsWith("</Layer set>"))
                {
                    var child = stack.Pop();
                    var parent = stack.Peek();
                    AddChild(parent, child);
                }
            }

            return root;
        }

        private static void AddChild(PSDGraphNode parent, PSDGraphNode child)
        {
            parent.Children.Add(child);
            child.Parent = parent;
        }
    }

    public static class PSDLayerExtensions
    {
        public static bool IsLayerGroup(this PSDLayer layer)
        {
            return layer.groupStarted;
        }

        public static bool IsPlainLayer(this PSDLayer layer)
        {
            return layer.groupStatus == BoundaryType.Normal;
        }

        public static void ExportPNG(this PSDLayer layer, string targetFile)
        {
            layer.ExportPNG(targetFile, new Rect(0, 0, layer.Width(), layer.Height()));
        }

        public static void ExportPNG(this PSDLayer layer, string targetFile, Rect croppingRect)
        {
            // The texture takes the crop size; a layer with 0 pixels is only logged, not skipped.
            var texture = new Texture2D((int) croppingRect.width, (int) croppingRect.height, layer.Format(), false);
            var pixels = layer.Pixels(croppingRect);

            if (pixels.Length == 0)
            {
                Debug.LogError("Detected layer with 0 pixels: " + layer.name);
            }

            texture.SetPixels32(pixels);
            texture.Apply();

            var bytes = texture.EncodeToPNG();
            // The texture is destroyed right after encoding, since only the PNG bytes are kept.
            Object.DestroyImmediate(texture);

            // Missing folders are created so the file can be written; an existing file is
            // overwritten.
            var directory = System.IO.Path.GetDirectoryName(targetFile);

            if (!System.IO.Directory.Exists(directory))
            {
                System.IO.Directory.CreateDirectory(directory);
            }

            System.IO.File.WriteAllBytes(targetFile, bytes);
        }

        public static int Width(this PSDLayer layer)
        {
            return layer.area.width;
        }

        public static int Height(this PSDLayer layer)
        {
            return layer.area.height;
        }

        public static TextureFormat Format(this PSDLayer layer)
        {
            // Three channels give RGB24; any other count gives ARGB32.
            return layer.channels.Length.Equals(3) ? TextureFormat.RGB24 : TextureFormat.ARGB32;
        }

        /// <summary>
        /// Returns the origin layer's top-left corner as a normalized pivot within this layer, with
        /// y counted up from Unity's top-left (0,1). Example: origin at (110,60), layer at (100,50)
        /// sized 40x20: delta (10,10), pivot (0+10/40, 1-10/20) = (0.25, 0.5).
        /// </summary>
        public static Vector2 SpritePivot(this PSDLayer layer, PSDLayer origin)
        {
            var unityPivot = new Vector2(0, 1);
            var psdOrigin = new Vector2(origin.area.left, origin.area.top);
            var layerSize = new Vector2(layer.area.width, layer.area.height);
            var layerOrigin = new Vector2(layer.area.left, layer.area.top);
            var originDelta = new Vector2(psdOrigin.x - layerOrigin.x, psdOrigin.y - layerOrigin.y);

            var pivot = new Vector2(unityPivot.x + (originDelta.x / layerSize.x), unityPivot.y - (originDelta.y / layerSize.y));

            return pivot;
        }

        public static Color32[] Pixels(this PSDLayer layer)
        {
            return layer.Pixels(new Rect(0, 0, layer.Width(), layer.Height()));
        }

        public static Color32[] Pixels(this PSDLayer layer, Rect croppingRect)
        {
            var width = layer.Width();
            var height = layer.Height();
            var croppingWidth = (int) croppingRect.width;
            var croppingHeight = (int) croppingRect.height;

            var pixels = new Color32[croppingWidth * croppingHeight];
            var bytes = layer.mergeChannels();

            var index = 0;

            // Rows are filled from the last to the first, so the array starts with the bottom row,
            // as Texture2D expects; positions beyond the layer's width or height become opaque
            // black.
            for (var y = croppingHeight - 1; y >= 0; y--)
            {
                for (var x = 0; x < croppingWidth; x++)
                {
                    var realX = (int) croppingRect.min.x + x;
                    var realY = (int) croppingRect.min.y + y;

                    var validPixel = realX < width && realY < height;

                    pixels[index++] = !validPixel ? (Color32) Color.black : layer.ColorAt(realX, realY, bytes);
                }
            }

            return pixels;
        }

        private static Color32 ColorAt(this PSDLayer layer, int x, int y, byte[] bytes)
        {
            var channelSize = layer.channels.Length;
            var color = new Color32(0, 0, 0, 1);

            // The byte offset is x times the channel count plus y rows of pitch; e.g. 4 channels,
            // pitch 400, x=2, y=1 gives 408. Bytes are read in blue, green, red, then alpha order.
            var index = x * channelSize + y * layer.pitch;

            if (channelSize == 4)
            {
                color.b = bytes[index++];
                color.g = bytes[index++];
                color.r = bytes[index++];
                color.a = bytes[index++];
            }
            else
            {
                color.b = bytes[index++];
                color.g = bytes[index++];
                color.r = bytes[index++];
                color.a = 1;
            }

            return color;
        }
    }
}
