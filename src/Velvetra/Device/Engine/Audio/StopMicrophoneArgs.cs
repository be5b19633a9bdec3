/*
 * Event arguments that carry one byte array in Result, set after construction.
 */
using System;
namespace Velvetra.Device.Engine.Audio
{
	public class StopMicrophoneArgs : EventArgs
	{
		public byte[] Result { get; set; }

		public StopMicrophoneArgs()
		{

		}
	}
}
