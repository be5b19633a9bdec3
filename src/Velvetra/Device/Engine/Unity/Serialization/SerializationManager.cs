/*
 * Adapts JSON and XML libraries to the engine's serialization interface. The XML pair is the
 * format ConfigurationManager stores: a dictionary becomes an array of ConfigurationModel
 * elements, and that array is read back into a dictionary. The generic object methods throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Pathfinding.Serialization.JsonFx;
using Velvetra.Device.Engine.Configuration;
using Velvetra.Device.Engine.Serialization;

namespace Velvetra.Device.Engine.Unity.Serialization
{
	public class SerializationManager : ISerializationManager
	{
		public SerializationManager()
		{

		}

		#region ISerializationManager Members

		public object JsonDeserialize(string jsonString)
		{
			return Json.Deserialize(jsonString);
		}

		public string JsonSerialize(object dictionary)
		{
			try
			{
				var jsonWriterSettings = new JsonWriterSettings ();
				jsonWriterSettings.PrettyPrint = true;
				var jsonString = new StringBuilder ();
				var jsonWriter = new JsonWriter (jsonString, jsonWriterSettings);
				jsonWriter.Write (dictionary);
				return jsonString.ToString ();
			}
			catch (Exception e)
			{
				// Any writer failure is logged to the Unity console and turned into an empty
				// string instead of an exception.
				UnityEngine.Debug.Log("Dentro da JsonSerialize: " + e.Message);
				return string.Empty;
			}
		}

		public Dictionary<string, string> XmlDeserialize(string xmlString)
		{
			var returnDictionary = new Dictionary<string, string>();
			var stringReader = new StringReader(xmlString);
			var serializer = new XmlSerializer(typeof(ConfigurationModel[]));
			// Setting XmlResolver to null stops the reader from fetching external resources named
			// in the document.
			var xmlReader = XmlReader.Create(stringReader, new XmlReaderSettings { XmlResolver = null });
			var configurationModelArray = (ConfigurationModel[])serializer.Deserialize(xmlReader);
			for (var i = 0; i < configurationModelArray.Length; i++)
			{
				// Dictionary.Add throws on a repeated or null Key, so such a file fails to load as
				// a whole.
				returnDictionary.Add(configurationModelArray[i].Key, configurationModelArray[i].Value);
			}
			return returnDictionary;
		}

		public string XmlSerialize(Dictionary<string, string> dictionary)
		{
			var stringBuilder = new StringBuilder();
			var stringWriter = new StringWriter(stringBuilder);
			var serializer = new XmlSerializer(typeof(ConfigurationModel[]));
			var configurationModelList = new List<ConfigurationModel>();
			foreach (var key in dictionary.Keys)
			{
				configurationModelList.Add(new ConfigurationModel { Key = key, Value = dictionary[key] });
			}
			// XmlSerializer was built for ConfigurationModel[], so the list is copied into an
			// array of that type; element order follows the dictionary's enumeration.
			var configurationModelArray = new ConfigurationModel[configurationModelList.Count];
			for (var i = 0; i < configurationModelList.Count; i++)
			{
				configurationModelArray[i] = configurationModelList[i];
			}
			serializer.Serialize(stringWriter, configurationModelArray);
			return stringBuilder.ToString();
		}
		
		public T DeserializeObject<T> (string json)
		{
			throw new NotSupportedException();
		}

		public string SerializeObject (object value)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
