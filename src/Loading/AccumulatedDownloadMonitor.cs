/*
 * Combines per-bundle download progress into one 0–1 value for the bundles not yet in the asset
 * bundle cache. The monitor assigns an OnProgress handler that passes each report to a
 * ProgressAccumulator. GetTotalProgress returns the last averaged value, and LoadingController
 * polls it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using Alsanor.Services.AssetBundleManager;
using Alsanor.Utils;

namespace Alsanor.Adv5.Loading 
{
	public class AccumulatedDownloadMonitor : DownloadMonitor 
	{
		private float totalProgress;
		
		public AccumulatedDownloadMonitor(string url) : this (new [] {url}) { }

		public AccumulatedDownloadMonitor(IEnumerable<string> bundles)
		{
			var notLoadedBundles = new List<string>();
			
			notLoadedBundles.AddRange(bundles.Where(bundle => !AssetBundleCache.GetInstance().IsLoaded(bundle)));
			
			// When every bundle is already cached, no handler is set and progress stays at 1.
			if (!notLoadedBundles.Any()) {
				totalProgress = 1;
				return;
			}

			var progressAccumulator = new ProgressAccumulator(notLoadedBundles);
			
			OnProgress = ( assetBundle, progress ) => {

				totalProgress = progressAccumulator.UpdateProgress( assetBundle, progress );

			};
		}

		public float GetTotalProgress() {
			return totalProgress;
		}
	}

	public class ProgressAccumulator
	{
		private readonly Dictionary<string, float> progresses;
		private float accumulatedProgress;

		public ProgressAccumulator(IEnumerable<string> bundles)
		{
			progresses = bundles.ToDictionary(name => name, progress => 0f);
		}

		public float UpdateProgress(string bundleUrl, float progress) {

			if(progresses.Count == 0) {
				return 1f;
			}

			if ( progresses.ContainsKey( bundleUrl ) ) {
	
				// Swapping the bundle's old value for its new one keeps a running sum, so an
				// update needs no loop; e.g. two bundles at 0.5 and 0.3 give 0.8 / 2 = 0.4.
				accumulatedProgress -= progresses[bundleUrl];
				accumulatedProgress += progress;
				progresses[bundleUrl] = progress;
	
			}
			
			return Mathf.Clamp01( accumulatedProgress / progresses.Count );
		}
	}
}
