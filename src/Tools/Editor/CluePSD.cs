/*
 * Exports each clue layer of a clue PSD as its own PNG, after checking every clue's name. The
 * constructor loads the file and builds its layer tree at once. Export then walks that tree twice:
 * first it gathers every naming error into one list, then it writes files only if that list stayed
 * empty.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using PsdParser;
using UnityEngine;

namespace Alsanor.Adv5.Tools
{
	public class CluePSD
	{
		private PSD psd;
		private PSDGraphNode graph;
		private string psdPath;
		private readonly List<string> cluesErrors = new List<string>();

		public CluePSD(string psdPath)
		{
			this.psdPath = psdPath;
			psd = psdPath.CreateAndLoad();
			graph = psd.CreateGraph();
		}

		/// <summary>
		/// A single bad name aborts the whole export, so no PNG is written for a partly valid file.
		/// </summary>
		public void Export(string target)
		{
			ParseAndValidate();

			if (AnyErrors())
			{
				PrintErrors();
				throw new System.Exception("Clues Error(s) found, please check console for more details.");
			}

			Export(target, GetChapterId());
		}

		private void ParseAndValidate()
		{
			foreach (var scene in graph.Children)
				foreach (var clue in scene.Children)
				{
					CheckIfValid(!ValidationConstants.ContainsInvalidCharacter(clue.Name) && !ValidationConstants.ContainsWhitespace(clue.Name) && !ValidationConstants.ContainsUpperCase(clue.Name), $"Invalid Naming convention for clue {clue.Name}. Skipping file!");
				}
		}

		private void CheckIfValid(bool predicate, string message)
		{
			if (!predicate)
			{
				cluesErrors.Add(message);
			}
		}

		private void PrintErrors()
		{
			var builder = new StringBuilder();

			builder.AppendLine($"Scene {psd.fileName} -> Total Errors: {cluesErrors.Count}");

			for (var i = 0; i < cluesErrors.Count; i++)
			{
				builder.AppendLine($"{i + 1}-{cluesErrors[i]}");
			}

			Debug.LogError(builder.ToString());
		}

		private void Export(string target, string chapterId)
		{
			foreach (var scene in graph.Children)
			{
				foreach (var clue in scene.Children)
				{
					var file = $"{scene.Name}_{clue.Name}.png";
					var targetFile = Paths.Combine(target, chapterId, file);
					clue.Layer.ExportPNG(targetFile);
				}
			}
		}

		/// <summary>
		/// Takes the three digits before "-clues" in the path, e.g. "012-clues.psd" gives "012";
		/// with no match the group value is an empty string.
		/// </summary>
		private string GetChapterId()
		{
			var regex = new Regex(@"(?<chapter>\d{3})-clues");
			return regex.Match(psdPath).Groups["chapter"].Value;
		}

		private bool AnyErrors()
		{
			return cluesErrors.Count > 0;
		}
	}
}
