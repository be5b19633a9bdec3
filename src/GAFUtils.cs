/*
 * Static wrappers that send messages to Unity's console, plus a sentinel vector and a type-name
 * helper.
 */
#region Using Statements
using System;
using UnityEngine;
#endregion

public static class GAFUtils
{
	/// <summary>
	/// Each component is int.MinValue as a float, -2147483648.
	/// </summary>
	public static readonly Vector3 InvalidVector = new Vector3(int.MinValue, int.MinValue, int.MinValue);

	public static void Assert(bool _statemant, string _Message)
	{
		if(!_statemant)
		{
			Debug.LogError(_Message);
			// Pauses the editor after a failed check is logged.
			Debug.Break();
		}
	}

	public static void Error(string _Message)
	{
		Debug.LogError(_Message);
	}

	public static void Warning(string _Message)
	{
		Debug.LogWarning(_Message);
	}

	public static void Log(string _Message)
	{
		Debug.Log(_Message);
	}

	public static string PropertyDump(object variable)
	{
		Type type = variable.GetType();			
		return type.ToString();
	}
}
