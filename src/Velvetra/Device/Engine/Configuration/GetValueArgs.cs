/*
 * Event arguments holding one string in Value, null until a caller sets it.
 */
using System;
namespace Velvetra.Device.Engine.Configuration
{
	public class GetValueArgs : EventArgs
	{
		public GetValueArgs()
		{
			
		}
		public string Value { get; set; }
	}
}
