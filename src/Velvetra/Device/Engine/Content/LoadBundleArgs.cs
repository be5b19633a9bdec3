/*
 * Event arguments naming a bundle through a settable Name string, null by default.
 */
using System;
namespace Velvetra.Device.Engine.Content
{
	public class LoadBundleArgs : EventArgs
	{
		public LoadBundleArgs()
		{
			
		}
		public string Name { get; set; }
	}
}
