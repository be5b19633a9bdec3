/*
 * Event arguments holding a string-to-string dictionary in Values, null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Velvetra.Device.Engine.Configuration
{
	public class GetAllValuesArgs : EventArgs
	{
		public GetAllValuesArgs()
		{
			
		}
		public Dictionary<string, string> Values { get; set; }
	}
}
