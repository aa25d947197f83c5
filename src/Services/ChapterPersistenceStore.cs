/*
 * Reads and writes per-chapter highscore records in the SBS key-value store, with one bucket per
 * chapter named from BucketFormat. LoadChapterState returns the current user's record, or a fresh
 * one with five zero scores when the bucket is empty. LoadChapterStates fetches several users'
 * records in one signed GET. SaveChapterState serializes with Unity's JsonUtility and writes. Each
 * method returns an enumerator for the caller to run as a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using UnityEngine;
using Alsanor.Coroutines;
using Alsanor.Foundation.Json;
using Alsanor.Services.Authentication;
using Alsanor.Services.Core.Network;
using Alsanor.Services.KeyValueStore;
using Alsanor.Adv5.Core;
using SBS = Alsanor.Services.SBS;

namespace Alsanor.Adv5.Services
{
	public class ChapterPersistenceStore
	{
		const string BucketFormat = "z_chapter_{0}";

		private const string FbParameter = "&fb_ids[]=";
		private const string SbsParameter = "&sbs_ids[]=";

		private const int FormatVersion = 1;

		readonly NLog.Log Log = NLog.Log.Logger<ChapterPersistenceStore>();

		public IEnumerator<ChapterState> LoadChapterState(string chapterId, string userId)
		{
			var bucket = GetBucketName(chapterId);

			Log.Info("Read SBS bucket: {0}", bucket);
			return SBS.KeyValueStore
				.ReadFromBucket(bucket, userId, 3)
				.Catch(exception => {
					return SBS.KeyValueStore.ReadFromBucket(bucket, userId, 6);
				})
				.ContinueWith(result => {
					if (result.IsEmpty())
					{
				        // Five slots, indexed by scene number minus one in ChapterStateService.
				        return new ChapterState { Id = chapterId, Highscores = new long[5] };
					}
					return JsonUtility.FromJson<ChapterState>(result.Data.Data);
				});
		}

		public IEnumerator<ChapterStateResponse[]> LoadChapterStates(string chapterId, string[] sbsUserIds)
		{
			var bucket = GetBucketName(chapterId);
			var requestData = CreateReadBucketsSbsRequest(SBS.Authentication.GetUserContext(), bucket, sbsUserIds, 20);
			return SBS.Networking.Send(requestData)
				.ContinueWith(response => {
					// Any other status yields an empty array; errors reaching the Catch below are
					// logged and also yield an empty array.
					if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.NotModified) { //200 OK, 304 NotModified
						var json = JSON.Deserialize(response.BodyString);
						var stateJsonFromServer = json.GetCollection(bucket);
						var chapterStateResponses = stateJsonFromServer
							.Select( node => new ChapterStateResponse(bucket, node))
							.Where( state => state.ChapterState != null);
						return chapterStateResponses.ToArray();
					}
					return new ChapterStateResponse[0];
				})
				.Catch(exception => {
					UnityEngine.Debug.LogError(exception);
					return new ChapterStateResponse[0];
				});
		}

		public IEnumerator SaveChapterState(ChapterState state)
		{
			var chapterStateJson = JsonUtility.ToJson(state);
			var bucket = GetBucketName(state.Id);
			Log.Info("Save SBS bucket: {0}, {1}", bucket, chapterStateJson);
			return SBS.KeyValueStore.WriteJsonToBucket(bucket, chapterStateJson, FormatVersion, (data, serverData) => serverData);
		}

		static string GetBucketName(string chapterId)
		{
			return string.Format(BucketFormat, chapterId);
		}

		private static SbsRequest CreateReadBucketsSbsRequest(UserContext userContext, string bucket, string[] sbsUserIds, int timeout)
		{
			// Ids "a" and "b" give "&sbs_ids[]=a&sbs_ids[]=b"; an empty array leaves a bare
			// "&sbs_ids[]=".
			var sbsIds = SbsParameter + string.Join(SbsParameter, sbsUserIds);

			// The tick count makes each request path distinct, and the GET is signed and uses the
			// timeout the caller passes, 20 seconds from LoadChapterStates.
			var outRequest = new SbsRequest
			{
				Method = HttpMethod.GET,
				Path = $"/{bucket}?{sbsIds}&time={DateTime.UtcNow.Ticks}",
				UserContext = userContext,
                UseSignature = true,
				TimeoutInSeconds = timeout
			};

			return outRequest;
		}
	}

	public class ChapterState
	{
		/// <summary>
		/// JsonUtility serializes these private fields, so the stored JSON keys are "id" and "hs".
		/// </summary>
		[SerializeField] string id;
		[SerializeField] long[] hs;

		public string Id
		{
			get { return id; }
			set { id = value; }
		}

		public long[] Highscores
		{
			get { return hs; }
			set { hs = value; }
		}
	}

	public class ChapterStateResponse
	{
		public string SbsUserId;
		public string FacebookId;
		public ChapterState ChapterState;

		public ChapterStateResponse(string bucket, JSONNode json)
		{
			SbsUserId = json.GetString("user_id");
			FacebookId = json.GetString("fb_id");
			// Uses the first 12 characters of the bucket name as the key, so "z_chapter_001" gives
			// "z_chapter_00"; a chapter id shorter than two characters makes Substring throw.
			var chapterStateJson = json[bucket.Substring(0,12)].GetString("data");
			ChapterState = JsonUtility.FromJson<ChapterState>(chapterStateJson);
		}
	}
}
