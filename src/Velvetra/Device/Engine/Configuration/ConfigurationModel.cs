/*
 * A key and value pair of strings, the unit that configuration is stored and serialized as.
 */
namespace Velvetra.Device.Engine.Configuration
{
	public class ConfigurationModel
	{
		public ConfigurationModel()
		{
			
		}
		#region Variables

		public string Key { get; set; }

		public string Value { get; set; }
		#endregion
	}
}
