// The iso-item layout tool's importers: each reads the .psd files of its folder under <data>/jj-iso-tool (one file per
// item type, named after it), exports the layers as .png and registers the sprites in the IsoItemFactory. A file that
// fails is reported in the errors and skipped.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Alsanor.Adv5.Tools
{
    public abstract class IsoBaseImporter
    {
        [Inject]
        public IsoItemFactory IsoItemFactory { get; set; }

        private readonly List<string> errors = new List<string>();

        protected abstract string Folder { get; }
        protected abstract bool IsConnectable { get; }
        protected abstract List<Sprite> Import(string sourceFile, string targetDirectory);

        public void Reimport()
        {
            errors.Clear();
            var toolDirectory = Path.Combine(Application.dataPath, "jj-iso-tool");
            var sourceDirectory = Path.Combine(toolDirectory, Folder);
            if (!Directory.Exists(sourceDirectory))
            {
                return;
            }

            foreach (var sourceFile in Directory.GetFiles(sourceDirectory, "*.psd"))
            {
                var type = Path.GetFileNameWithoutExtension(sourceFile);
                try
                {
                    var targetDirectory = Path.Combine(toolDirectory, "export", type);
                    Directory.CreateDirectory(targetDirectory);
                    IsoItemFactory.Register(type, Import(sourceFile, targetDirectory), IsConnectable);
                }
                catch (Exception exception)
                {
                    errors.Add($"{Folder}/{Path.GetFileName(sourceFile)}: {exception.Message}");
                }
            }
        }

        public List<string> GetErrors()
        {
            return new List<string>(errors);
        }
    }

    public class ConnectableImporter : IsoBaseImporter
    {
        protected override string Folder => "connectables";
        protected override bool IsConnectable => true;

        protected override List<Sprite> Import(string sourceFile, string targetDirectory)
        {
            var psd = new ConnectableIsoItemPSD();
            psd.Parse(sourceFile);
            psd.Export(targetDirectory);
            return psd.CreateSprites(targetDirectory);
        }
    }

    public class NonConnectablesImporter : IsoBaseImporter
    {
        protected override string Folder => "non-connectables";
        protected override bool IsConnectable => false;

        protected override List<Sprite> Import(string sourceFile, string targetDirectory)
        {
            var psd = new NonConnectablesIsoItemPSD();
            psd.Parse(sourceFile);
            psd.Export(targetDirectory);
            return psd.CreateSprites(targetDirectory);
        }
    }
}
