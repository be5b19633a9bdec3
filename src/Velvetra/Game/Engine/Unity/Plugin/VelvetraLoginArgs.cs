/*
 * Holds a login outcome: a message and whether a user is logged in.
 */
using UnityEngine;

namespace Velvetra.Game.Engine.Unity.Plugin
{
	public class VelvetraLoginArgs
	{
	    public string Message { get; set;}
	    public bool UserLogged { get; set; }
	}
}
