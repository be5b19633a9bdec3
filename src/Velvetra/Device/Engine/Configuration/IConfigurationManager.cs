using System.Collections.Generic;

namespace Velvetra.Device.Engine.Configuration
{
	/// <summary>
	/// Provides configuration capabilities for the platform.
	/// This interface defines a series of methods needed for store and retrieve application's settings.
	/// </summary>
	public interface IConfigurationManager
	{
		/// <summary>
		/// Saves a list of values received in the parameter.
		/// </summary>
        void AddValues(List<ConfigurationModel> values);
		/// <summary>
		/// Saves a value with the given Key and Value.
		/// </summary>
		void AddValue (string key, string value);
		/// <summary>
		/// Gets the Value based on a given Key.
		/// </summary>
		ConfigurationModel GetValue (string key);
		/// <summary>
		/// Returns all the values stored in the settings.
		/// </summary>
        List<ConfigurationModel> GetAllValues();
		/// <summary>
		/// Saves the settings into a file.
		/// </summary>
		void SaveToFile ();
		/// <summary>
		/// Loads the settings stored in a file.
		/// </summary>
		void LoadFromFile ();
	}
}
