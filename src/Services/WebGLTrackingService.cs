/*
 * Extends SBSTrackingService for WebGL. It adds providers that read a parsed JSON parameter set,
 * then sends a "send" and a "pgr" call once game state is ready. Every WebGLParameterProvider
 * parses the JSON when constructed, and subclasses copy parsed fields into data. The two session
 * providers live in the default list only for the duration of their one Track call.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Foundation.Json;
using Alsanor.Tracking;
using Alsanor.Tracking.Parameters;

namespace Alsanor.Adv5.Services
{
	public class WebGLParameterProvider : IParameterProvider
	{
		protected readonly TrackingParameters parameters;

		public WebGLParameterProvider()
		{
			// Parsed in the constructor, once per instance, so parameters is set before any
			// override reads it.
			parameters = GetTrackingParameters();
		}

		public virtual void AddParametersTo(Dictionary<string, object> data) {}

		private TrackingParameters GetTrackingParameters()
		{
			var paramsJson = GetTrackingParams();
			var decodedJson = DecodeJson(paramsJson);
			return JSON.Deserialize<TrackingParameters>(decodedJson);
		}

		/// <summary>
		/// Traced on the literal below: no three-backslash run occurs, backslash-quote pairs become
		/// quotes, and quotes wrapping braces are removed. This turns query_params from a quoted
		/// string into the object {"foo":"bar"}, which fills QueryParameters.
		/// </summary>
		private string DecodeJson(string json)
		{
			return json.Replace("\\\\\\", string.Empty)
				.Replace("\\\"", "\"")
				.Replace("\"{", "{")
				.Replace("}\"", "}");
		}

		/// <summary>
		/// A fixed literal, so all instances parse identical values.
		/// </summary>
		private string GetTrackingParams()
		{
			var AdventureTabletTrackingParamsExample = "{\"facebook_id\":\"abc123\",\"new_user\":false,\"session_id\":\"editor-uuid\", \"query_params\":\"{\\\"foo\\\":\\\"bar\\\"}\" }";

			return AdventureTabletTrackingParamsExample;
		}

		protected class TrackingParameters
		{
			[JsonProperty("facebook_id")]
			public string FacebookId;

			[JsonProperty("new_install")]
			public bool IsNewInstall;

			[JsonProperty("session_id")]
			public string SessionId;

			[JsonProperty("query_params")]
			public Dictionary<string, string> QueryParameters;
		}
	}

	public class WebGLDefaultParameterProvider : WebGLParameterProvider
	{
		[Inject]
		public ClientConfigService ClientConfigService { private get; set; }

		public override void AddParametersTo(Dictionary<string, object> data)
		{
            // FacebookId fills both mid and s; pt and age are fixed at -1.
            data["mid"] = parameters.FacebookId;
            data["s"] = parameters.FacebookId;
            data["sid"] = parameters.SessionId;
            data["pt"] = -1;
            data["age"] = -1;

            data["version"] = ClientConfigService.LocalVersion.ToString();
            data["bvn"] = ClientConfigService.BuildNumber.ToString();
		}
	}

	public class WebGLSessionStartParameterProvider : WebGLParameterProvider
	{
		public override void AddParametersTo(Dictionary<string, object> data)
		{
			// Each query parameter is written as a string, replacing any key of the same name.
			foreach (var kvp in parameters.QueryParameters)
			{
				data[kvp.Key] = kvp.Value;
			}
		}
	}

	public class WebGLSessionEndParameterProvider : IParameterProvider
	{
	    private readonly long lastSessionEndTimestamp;

	    public WebGLSessionEndParameterProvider(long lastSessionEndTimestamp)
        {
            this.lastSessionEndTimestamp = lastSessionEndTimestamp;
        }

		public void AddParametersTo(Dictionary<string, object> data)
		{
			// tscreated is the constructor's timestamp; duration is fixed at -1.
			data["tscreated"] = lastSessionEndTimestamp;
			data["duration"] = -1;
		}
	}

	public class WebGLTrackingService : SBSTrackingService
	{
		[Inject]
		public MetaStateService MetaStateService { private get; set; }

		/// <summary>
		/// The WebGL default provider is added ahead of the base's game-state provider. The session
		/// calls follow only after the base has prepared "send" and set sessionStarted.
		/// </summary>
		public override void GameStateInitialized()
		{
			var webGlDefaultParameterProvider = InjectionFactory.Create<WebGLDefaultParameterProvider>();
			AddDefaultParameterProvider(webGlDefaultParameterProvider);

			base.GameStateInitialized();

			TrackSessionEnd();
			TrackSessionStart();
		}

		/// <summary>
		/// Added for this single Track and removed afterwards, so the MetaStateService timestamp
		/// goes only into this "send".
		/// </summary>
		private void TrackSessionEnd()
		{
			var webGLSessionEndParameterProvider = new WebGLSessionEndParameterProvider(MetaStateService.LastModifiedTimestamp());
			AddDefaultParameterProvider(webGLSessionEndParameterProvider);
			Track("send");
			RemoveDefaultParameterProvider(webGLSessionEndParameterProvider);
		}

		/// <summary>
		/// Follows the same add, track, remove order for "pgr", which has no custom provider to
		/// apply.
		/// </summary>
		private void TrackSessionStart()
        {
            var webGLSessionStartParameterProvider = new WebGLSessionStartParameterProvider();
            AddDefaultParameterProvider(webGLSessionStartParameterProvider);
            Track("pgr");
            RemoveDefaultParameterProvider(webGLSessionStartParameterProvider);
		}
	}
}
