/*
 * Static helpers for creating, deleting, copying and renaming files and directories, with each
 * change logged to the Unity console. Copy rebuilds a directory tree by creating each target
 * folder and passing every file to CopyFile. CopyFile skips excluded names and overwrites an
 * existing copy only when the source was written later. CopyDirRecursive copies everything and
 * overwrites without those checks. IsFileNewer and SafeDeleteFileAndVariations stand alone and do
 * not depend on the copy helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JetBrains.Annotations;
using UnityEngine;
using Alsanor.Utils;
using Debug = UnityEngine.Debug;

namespace Alsanor.Adv5.Tools
{
    /// <summary>
    /// Utility class for common File operations.
    /// </summary>
    public static class DirectoryUtils
    {
        /// <summary>
        /// These are compared against FileInfo.Extension, so any file ending in '.meta' is skipped,
        /// and so is a file named exactly '.DS_Store', because that whole name counts as its
        /// extension.
        /// </summary>
        private static List<string> ExcludeExtensions = new List<string> { ".DS_Store", ".meta" };

        /// <summary>
        /// Creates the folder and any missing parents, and only logs when the folder was absent, so
        /// repeated calls are harmless.
        /// </summary>
        public static void Create(string path)
        {
            if (Directory.Exists(path) == false)
            {
                Debug.Log("Create dir: '" + path + "'");
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Deletes recursively, with all contents; a path that does not exist is a no-op.
        /// </summary>
        public static void Delete(string path)
        {
            if (Directory.Exists(path))
                Directory.Delete(path, true);
        }

        /// <summary>
        /// Copies the top-level files first, then recreates every subdirectory at any depth and
        /// copies only that folder's own files, so each file is handled once.
        /// </summary>
        public static void Copy(string sourceDirectory, string targetDirectory)
        {
            Create(targetDirectory);

            string[] filePaths = Directory.GetFiles(sourceDirectory, "*", SearchOption.TopDirectoryOnly);
            foreach (string fileName in filePaths)
            {
                CopyFile(targetDirectory, fileName);
            }

            string[] directoryPaths = Directory.GetDirectories(sourceDirectory, "*", SearchOption.AllDirectories);
            foreach (string directoryPath in directoryPaths)
            {
                // Strips the source prefix and any leading separators to get the relative path;
                // e.g. source 'a/b' and subfolder 'a/b/c/d' give 'c/d' under the target.
                string targetPath = Paths.Combine(targetDirectory, directoryPath.Substring(sourceDirectory.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                Create(targetPath);
                string[] files = Directory.GetFiles(directoryPath, "*.*", SearchOption.TopDirectoryOnly);
                foreach (string f in files)
                {
                    CopyFile(targetPath, f);
                }
            }
        }

		public static void CopyFile(string destinationDirectory, [NotNull] string file)
		{
			// The folder is created before the extension check, so even a skipped file leaves its
			// destination folder behind.
			Create(destinationDirectory);
			FileInfo sourceFileInfo = new FileInfo(file);

			if (ExcludeExtensions.Contains(sourceFileInfo.Extension)) {
				return;
			}

			string destinationFilePath = Paths.Combine(destinationDirectory, Path.GetFileName(file));
			FileInfo destinationFileInfo = new FileInfo(destinationFilePath);
			
			// A missing destination reports an early placeholder write time, so this is true in
			// that case, but the flag is only read when the destination exists.
			bool fileModified = sourceFileInfo.LastWriteTimeUtc > destinationFileInfo.LastWriteTimeUtc;

			// An existing destination is replaced only when the source is strictly newer; equal or
			// older timestamps leave it untouched.
			if (destinationFileInfo.Exists)
			{
				if (fileModified)
				{
					Debug.Log($"overwrite: \"{destinationFileInfo.FullName}\"");
					sourceFileInfo.CopyTo(destinationFilePath, true);
				}
			}
			else
			{
				Debug.Log($"copy: \"{sourceFileInfo.FullName}\" \nto: \"{destinationFilePath}\"");
				sourceFileInfo.CopyTo(destinationFilePath);
			}
		}

        /// <summary>
        /// Deletes an existing target first, because MoveTo refuses to overwrite; a missing source
        /// means nothing happens.
        /// </summary>
        public static void RenameFile(string source, string target)
        {
            FileInfo src = new FileInfo(source);
            FileInfo tgt = new FileInfo(target);
			
			if (src.Exists)
			{
				Debug.Log($"rename: \"{src.FullName}\" \nto: \"{tgt}\"");

				if (tgt.Exists)
				{
					tgt.Delete();
				}
				
				src.MoveTo(target);
			}
        }

		/// <summary>
		/// Returns true when the source is missing, when the target is missing, or when the
		/// source's UTC write time is strictly later.
		/// </summary>
		public static bool IsFileNewer(string source, string target)
        {
            if (File.Exists(source) == false)
            {
                Debug.LogFormat("{0} does not exist. Skipping...", source);

                return true;
            }

			DateTime sourceLastModification = File.GetLastWriteTimeUtc(source);
			DateTime targetLastModification = File.GetLastWriteTimeUtc(target);
            Debug.LogFormat("{0} ({1}; {2}) is newer as {3} ({4}; {5}) ? - {6}", source, sourceLastModification.ToLongDateString(), sourceLastModification.ToLongDateString(), target, targetLastModification.ToLongDateString(), targetLastModification.ToLongDateString(), sourceLastModification > targetLastModification);
			return !File.Exists(target) || sourceLastModification > targetLastModification;
        }

        public static void CopyDirRecursive(string sourceDir, string targetDir)
        {
            Directory.CreateDirectory(targetDir);
            //Now Create all of the directories
            foreach (string dirPath in Directory.GetDirectories(sourceDir, "*", SearchOption.AllDirectories))
            {
                // Each target path comes from replacing the sourceDir text inside the source path.
                Directory.CreateDirectory(dirPath.Replace(sourceDir, targetDir));
            }
 
            //Copy all the files & Replaces any files with the same name
            foreach (string newPath in Directory.GetFiles(sourceDir, "*.*", SearchOption.AllDirectories))
            {
                File.Copy(newPath, newPath.Replace(sourceDir, targetDir), true);
            }
        }

        /// <summary>
        /// Deletes fileName, then fileName with each suffix appended; e.g. 'a.png' with '.meta'
        /// also removes 'a.png.meta'.
        /// </summary>
        public static void SafeDeleteFileAndVariations(string fileName, params string[] variations)
        {
            Debug.Log(fileName);

            FileUtils.SafeDeleteFile(fileName);

            foreach (string variation in variations)
            {
                FileUtils.SafeDeleteFile(fileName + variation);
            }


        }
	}
}
