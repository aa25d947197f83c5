/*
 * Holds a location lookup reply: Unity serialization fills the private snake_case fields, and the
 * properties expose them read-only.
 */
using System;
using UnityEngine;

namespace Alsanor.Adv5.Services
{
	[Serializable]
	public class LocationResponse {

		[SerializeField]
		private string country_code;
		public string CountryCode { get { return country_code; } }

		[SerializeField]
		private double latitude;
		public double Latitude { get { return latitude; } }

		[SerializeField]
		private double longitude;
		public double Longitude { get { return longitude; } }

	}
}
