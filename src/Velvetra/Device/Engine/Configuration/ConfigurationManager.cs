/*
 * Keeps an in-memory list of string key/value settings and stores it in one encrypted file. Writes
 * and lookups act on the list directly. LoadFromFile starts an asynchronous read; its completion
 * handler decrypts the UTF-8 text, turns the XML into a dictionary through the serialization
 * manager, rebuilds the list and then raises OnLoadCompleted. SaveToFile runs the same chain in
 * reverse: dictionary, XML, encryption, UTF-8 bytes, asynchronous save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Velvetra.Device.Engine.Criptography;
using Velvetra.Device.Engine.IO;
using Velvetra.Device.Engine.Serialization;

namespace Velvetra.Device.Engine.Configuration
{
	public class ConfigurationManager : IConfigurationManager
	{
		public delegate void AddValueCompleted(object sender, EventArgs e);
		public delegate void GetAllValuesCompleted(object sender, GetAllValuesArgs e);
		public delegate void GetValueCompleted(object sender, GetValueArgs e);
		public delegate void LoadCompleted(object sender, EventArgs e);

		public event LoadCompleted OnLoadCompleted
		{
			add { _loadCompleted += value; }
			remove { _loadCompleted -= value; }
		}
		public event GetValueCompleted OnGetValueCompleted
		{
			add { _getValueCompleted += value; }
			remove { _getValueCompleted -= value; }
		}
		public event AddValueCompleted OnAddValueCompleted
		{
			add { _addValueCompleted += value; }
			remove { _addValueCompleted -= value; }
		}
		public event GetAllValuesCompleted OnGetAllValuesCompleted
		{
			add { _getAllValuesCompleted += value; }
			remove { _getAllValuesCompleted -= value; }
		}

		private LoadCompleted _loadCompleted;
		private GetValueCompleted _getValueCompleted;
		private AddValueCompleted _addValueCompleted;
		private GetAllValuesCompleted _getAllValuesCompleted;
		private IFileManager _fileManager;
		private ICryptographyManager _cryptographyManager;
		private ISerializationManager _serializationManager;
		
		/// <summary>
		/// AddValue and AddValues keep keys unique by updating in place, and a completed load
		/// replaces the whole list with a new one.
		/// </summary>
		private List<ConfigurationModel> _values;

		private string _searchString;
		private bool _isAllValues;

		public ConfigurationManager(IFileManager fileManager, ICryptographyManager cryptographyManager, ISerializationManager serializationManager)
		{
			_values = new List<ConfigurationModel>();
			_fileManager = fileManager;
			_cryptographyManager = cryptographyManager;
			_serializationManager = serializationManager;
		}
		
		#region Public Methods

		public void AddValues(List<ConfigurationModel> values)
		{
			foreach (var value in values)
			{
				var model = value;
				// The lookup runs against _values as it grows, so a key repeated within values is
				// added once and later copies only overwrite its Value; a new key stores the
				// passed object itself.
				var configurationModel = _values.Where(c => c.Key == model.Key);
				if (configurationModel.Count() > 0)
				{
					configurationModel.First().Value = model.Value;
				}
				else
				{
					_values.Add(model);
				}
			}
		}

		public void AddValue(string key, string value)
		{
			var configurationModel = _values.Where(c => c.Key == key);
			if (configurationModel.Count() > 0)
			{
				configurationModel.First().Value = value;
			}
			else
			{
				_values.Add(new ConfigurationModel { Key = key, Value = value });
			}
		}

		public ConfigurationModel GetValue(string key)
		{
			ConfigurationModel value = null;
			var configurationModel = _values.Where(c => c.Key == key);
			if (configurationModel.Count() > 0)
			{
				// Single throws InvalidOperationException if two entries share the key, which can
				// only come from edits to the list returned by GetAllValues; an absent key returns
				// null.
				value = configurationModel.Single();
			}
			return value;
		}

		public List<ConfigurationModel> GetAllValues()
		{
			// Returns the live list, not a copy; once a load replaces _values, an earlier
			// reference no longer reflects the manager's state.
			return _values;
		}

		public void LoadFromFile()
		{
			// Subscribing before LoadAsync means a completion raised during the call is still
			// handled.
			_fileManager.OnLoadFileCompleted += _fileManager_OnLoadFileCompleted;
			_fileManager.LoadAsync("config.evritro");
		}

		private void _fileManager_OnLoadFileCompleted(object sender, LoadFileArgs e)
		{
			// The file manager's event is shared by all loads, so other file names are ignored and
			// the handler stays attached until this file arrives.
			if (e.FileName == "config.evritro")
			{
				_fileManager.OnLoadFileCompleted -= _fileManager_OnLoadFileCompleted;
				// With no file data the current values are kept, but the load event below still
				// fires.
				if (e.FileStream != null)
				{
					var fileString = _cryptographyManager.DecryptString(Encoding.UTF8.GetString(e.FileStream, 0, e.FileStream.Length));
					Dictionary<string, string> dictionary;
					// Null or empty decrypted text counts as an empty configuration and clears all
					// values; exceptions from XmlDeserialize are not caught here.
					if (string.IsNullOrEmpty(fileString))
					{
						dictionary = new Dictionary<string, string>();
					}
					else
					{
						dictionary = _serializationManager.XmlDeserialize(fileString);
					}
					_values = new List<ConfigurationModel>();
					foreach (var key in dictionary.Keys)
					{
						var configurationModel = new ConfigurationModel { Key = key, Value = dictionary[key] };
						_values.Add(configurationModel);
					}
				}
				if (_loadCompleted != null)
				{
					_loadCompleted(this, new EventArgs());
				}
			}
		}

		/// <summary>
		/// A key held twice keeps its last value; any other error here leaves the file unwritten
		/// without notice.
		/// </summary>
		public void SaveToFile()
		{
			try
			{
				var dictionary = new Dictionary<string, string>();
				foreach (var configurationModel in _values)
				{
					dictionary[configurationModel.Key] = configurationModel.Value;
				}
				var xmlString = _serializationManager.XmlSerialize(dictionary);
				var xmlCrypto = _cryptographyManager.EncryptString(xmlString);



				_fileManager.SaveAsync("config.evritro", Encoding.UTF8.GetBytes(xmlCrypto));
			}
			catch (Exception)
			{
				
			}
		}
		#endregion
	}
}
