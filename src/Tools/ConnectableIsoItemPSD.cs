/*
 * Loads a layered image file and keeps its "origin" layer plus the direct children of the
 * "connectable" group that pass IsConnectable. It can then save each of those layers as a PNG and
 * build Unity sprites from those PNGs. Parse must run first, because it fills every field that
 * Export and CreateSprites read. CreateSprites reads "<layer name>.png" back from the directory it
 * is given, so Export must already have written the files there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PsdParser;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Alsanor.Adv5.Tools
{
    public class ConnectableIsoItemPSD : IPSD
    {
        private PSDGraphNode graph;
        private PSDLayer origin;
        private PSD psd;
        private List<PSDLayer> connectables;

        public void Parse(string sourceFile)
        {
            psd = PSDExtensions.CreateAndLoad(sourceFile);
            graph = PSDExtensions.CreateGraph(psd);
            // The origin is resolved before the layers because CreateSprites passes it to
            // SpritePivot for every sprite, and ParseOrigin throws when the layer is missing.
            origin = ParseOrigin();
            connectables = ParseLevels();
        }

        public void Export(string targetDirectory)
        {
            foreach (var connectable in connectables)
            {
                // Layer names become file names, so two connectables with the same name write to
                // the same PNG and the later one replaces the earlier.
                var absoluteFilePath = Paths.Combine(targetDirectory, $"{connectable.name}.png");
                connectable.ExportPNG(absoluteFilePath);
            }
        }

        public List<Sprite> CreateSprites(string targetDirectory)
        {
            var list = new List<Sprite>();

            foreach (var layer in connectables)
            {
                var absoluteFilePath = Paths.Combine(targetDirectory, $"{layer.name}.png");
                // The texture is first sized from the PNG header, and LoadImage then fills it with
                // the decoded bytes.
                var size = ImageUtil.GetDimensions(absoluteFilePath);
                var rawData = File.ReadAllBytes(absoluteFilePath);
                var texture = new Texture2D(size.width, size.height, TextureFormat.ARGB32, false);
                texture.LoadImage(rawData);
                texture.name = Path.GetFileNameWithoutExtension(absoluteFilePath);
                // The rect covers the whole texture, and 1 pixel per unit makes one image pixel
                // one world unit.
                var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), layer.SpritePivot(origin), 1f);
                list.Add(sprite);
            }

            return list;
        }


        private PSDLayer ParseOrigin()
        {
            var originNode = graph.FindChildRecursive("origin");
            if (originNode == null) throw new Exception("Layer not found: origin");
            return originNode.Layer;
        }

        private List<PSDLayer> ParseLevels()
        {
            var list = new List<PSDLayer>();
            var connectableRoot = graph.FindChildRecursive("connectable");
            // Only direct children of the group are checked, not deeper descendants.
            foreach (var child in connectableRoot.Children)
            {
                if (!child.Layer.IsConnectable()) continue;
                list.Add(child.Layer);
            }

            return list;
        }
    }
}
