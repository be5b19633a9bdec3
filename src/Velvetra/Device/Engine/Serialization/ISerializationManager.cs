using System.Collections.Generic;

namespace Velvetra.Device.Engine.Serialization
{
	/// <summary>
	/// Provides the processor capabilities for serialize or deserialize objects.
	///	Theses methods have the ability to transform a text (serialization) or always have the oposite effect (deserialization) reconstructing the original data.
	/// </summary>
	public interface ISerializationManager
	{
		/// <summary>
		/// Esta funcion evalua y regresa un diccionario dado un string en formato Json.
		/// </summary>
		object JsonDeserialize (string jsonString);
		/// <summary>
		/// Esta funcion evalua y regresa un string en formato Json dado un diccionario.
		/// </summary>
		string JsonSerialize (object dictionary);	
		/// <summary>
		/// Esta funcion evalua y regresa un objeto dado un string en formato Json.
		/// </summary>
		T DeserializeObject<T> (string json);
		/// <summary>
		/// Esta funcion evalua y regresa un string en formato Json dado un objeto.
		/// </summary>
		string SerializeObject(object value);
		/// <summary>
		/// Gets the dictionary out of a xml string data.
		/// </summary>
		/// <returns>
		/// Dictionary with the data.
		/// </returns>
		/// <param name='xmlString'>
		/// XML string data.
		/// </param>
		Dictionary<string, string> XmlDeserialize (string xmlString);
		/// <summary>
		/// Transform dictionary into a XML string.
		/// </summary>
		/// <returns>
		/// XML string with the dictionary data.
		/// 
		/// </returns>
		/// <param name='dictionary'>
		/// Dictionary to be serialized.
		/// </param>
		string XmlSerialize (Dictionary<string, string> dictionary);
	}
}
