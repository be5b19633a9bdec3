using System;

namespace Velvetra.Device.Engine.Audio
{
	/// <summary>
	/// Error delegate with the event needed for start recording.
	/// </summary>
	public delegate void MicrophoneDisableError (object sender, EventArgs e);
	/// <summary>
	/// Delegate with the event needed for stop recording.
	/// </summary>
	public delegate void StopMicrophone (object sender, StopMicrophoneArgs stopMicrophone);
	
	/// <summary>
	/// Provide microphone access and needed events for comunication with the presetation layer.
	/// This intarface is used to record audio from the phone microphone.
	/// </summary>
	public interface IMicrophoneManager
	{
		/// <summary>
		/// Occurs when stop microphone completed.
		/// This event is fired when a recording had finished.
		/// </summary>
		event StopMicrophone OnStopCompleted;
		/// <summary>
		/// Occurs when microphone disabled error.
		/// This event is fired if the micrphone is off or an acces permission hasnt be granted by the user.
		/// </summary>
		event MicrophoneDisableError OnMicrophoneDisabledError;
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Velvetra.Device.Engine.Audio.IMicrophoneManager"/> is recording.
		/// This will be true when it's recording a sound, else it will be false.
		/// </summary>
		/// <value><c>true</c> if is recording; otherwise, <c>false</c>.</value>
		bool IsRecording { get; set; }
		
		/// <summary>
		/// Start recording.
		/// </summary>
		void StartRecord ();
		
		/// <summary>
		/// Stop recording.
		/// </summary>
		void StopAsync ();
		
		/// <summary>
		/// Stop recording.
		/// </summary>
		void StopAsync (string path, string fileName);
	}
}
