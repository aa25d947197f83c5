/*
 * Reads a layered image file and collects the nodes that FindChildrenStartsWith("level") returns.
 * For each of these, the child found by FindChildStartsWith("item") is the image to use. Export
 * saves that child layer as "<level node name>.png". CreateSprites reads the file back and sets
 * the sprite pivot by calling SpritePivot on the same child with the origin layer. Parse must run
 * before either method, and Export must write to the directory before CreateSprites reads from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PsdParser;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Alsanor.Adv5.Tools
{
    public class NonConnectablesIsoItemPSD : IPSD
    {
        private PSDGraphNode graph;
        private PSD psd;
        private PSDLayer origin;
        private List<PSDGraphNode> itemLayers;

        public List<Sprite> CreateSprites(string targetDirectory)
        {
            var list = new List<Sprite>();

            foreach (var layer in itemLayers)
            {
                var absoluteFilePath = Paths.Combine(targetDirectory, $"{layer.Name}.png");
                var size = ImageUtil.GetDimensions(absoluteFilePath);
                var rawData = File.ReadAllBytes(absoluteFilePath);
                var texture = new Texture2D(size.width, size.height, TextureFormat.ARGB32, false);
                texture.LoadImage(rawData);
                texture.name = Path.GetFileNameWithoutExtension(absoluteFilePath);
                // The file is named after the level node, but the pivot comes from its "item"
                // child, which is the layer Export wrote.
                var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), layer.FindChildStartsWith("item").Layer.SpritePivot(origin), 1f);
                list.Add(sprite);
            }

            return list;
        }

        public void Parse(string sourceFile)
        {
            psd = PSDExtensions.CreateAndLoad(sourceFile);
            graph = PSDExtensions.CreateGraph(psd);
            origin = ParseOrigin();
            itemLayers = ParseLevels();
        }

        private PSDLayer ParseOrigin()
        {
            var originNode = graph.FindChildRecursive("origin");
            // The origin is required, because every sprite pivot is computed against it.
            if (originNode == null) throw new Exception("Layer not found: origin");
            return originNode.Layer;
        }

        private List<PSDGraphNode> ParseLevels()
        {
            var list = new List<PSDGraphNode>();
            // The matches are copied into a new list.
            var levelNodes = graph.FindChildrenStartsWith("level");
            foreach (var levelNode in levelNodes)
            {
                list.Add(levelNode);
            }

            return list;
        }


        public void Export(string targetDirectory)
        {
            foreach (var itemLayer in itemLayers)
            {
                var absoluteFilePath = Paths.Combine(targetDirectory, $"{itemLayer.Name}.png");
                // The PNG takes the level node's name but holds the pixels of its "item" child.
                itemLayer.FindChildStartsWith("item").Layer.ExportPNG(absoluteFilePath);
            }
        }
    }
}
