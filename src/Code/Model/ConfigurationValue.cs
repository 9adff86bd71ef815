using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

using SellerApp.Code.Proxy;

namespace SellerApp.Code.Model {

	/// <summary>
	/// Configuration values are fetched once and cached for the process lifetime; a failed fetch
	/// is not cached, so the next access asks again.
	/// </summary>
	public class ConfigurationValue {

		private static List<ConfigurationValue> configurationValues;

		#region public properties

		[JsonProperty ("configuration_key")]
		public string Key { get; private set; }
		[JsonProperty ("configuration_title")]
		public string Title { get; private set; }
		[JsonProperty ("configuration_value")]
		public string Value { get; private set; }
		public static List<ConfigurationValue> ConfigurationValues =>
			configurationValues ?? (configurationValues = getConfigurationValues()) ?? new List<ConfigurationValue>();

		#endregion public properties

		private static List<ConfigurationValue> getConfigurationValues () {
			GeneralProxy proxy = new GeneralProxy();
			try {
				// Blocks on the async call via Result; any failure is swallowed and yields null.
				GetConfigurationValuesRespose response = proxy.GetConfigurationValues().Result;
				if (response?.Code == GetConfigurationValuesResultCodes.Values) {
					return response.ConfigurationValues;
				}
			} catch (Exception) { }
			return null;
		}

		public static ConfigurationValue GetConfigurationValue (string key) {
			// Null or blank keys and an empty cache return null without searching.
			if (!string.IsNullOrWhiteSpace(key) && ConfigurationValues.Any()) {
				ConfigurationValue retrievedValue = ConfigurationValues.Find(cv => cv.Key == key);
				if (retrievedValue != null) {
					return retrievedValue;
				}
			}
			return null;
		}
	}
}
