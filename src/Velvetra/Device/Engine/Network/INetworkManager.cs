using System;
using System.Collections.Generic;

namespace Velvetra.Device.Engine.Network
{
	/// <summary>
	/// Occurs when the download progress.
	/// </summary>
	public delegate void OnDownloadProgress (object sender, DownloadProgressArgs e);

	/// <summary>
	/// Occurs when the get string finish.
	/// </summary>
	public delegate void GetStringCompleted (object sender, GetStringArgs e);

	/// <summary>
	/// Occurs when the get string fail.
	/// </summary>
	public delegate void GetStringError (object sender, GetStringArgs e);

	/// <summary>
	/// Occurs when the download completed.
	/// </summary>
	public delegate void DownloadCompleted (object sender, DownloadCompletedArgs e);
	/// <summary>
	/// Occurs when the download fails.
	/// </summary>
	public delegate void DownloadError (object sender, EventArgs e);

	/// <summary>
	/// Defines the behavior of the network manager.
	/// This interface defines a series of methods needed for making a successful comunication with remote machines, where the client could donwload game's files and get data that it needs to process.
	/// </summary>
	public interface INetworkManager
	{
		/// <summary>
		/// Occurs when the get string finish.
		/// </summary>
		event GetStringCompleted OnGetStringCompleted;
		/// <summary>
		/// Occurs when the get string fails or the host is not respond.
		/// </summary>
		event GetStringError OnGetStringError;
		/// <summary>
		/// Occurs when the download progress change.
		/// </summary>
		event OnDownloadProgress OnDownloadProgress;
		/// <summary>
		/// Occurs when the download completed.
		/// </summary>
		event DownloadCompleted OnDownloadCompleted;
		/// <summary>
		/// Occurs when the download fails.
		/// </summary>
		event DownloadError OnDownloadError;

		/// <summary>
		/// Gets a value indicating whether the device has conection.
		/// </summary>
		/// <value><c>true</c> if this instance has connection; otherwise, <c>false</c>.</value>
		bool HasConnection { get; }
		/// <summary>
		/// Gets the current download progress.
		/// </summary>
		/// <value>The current download progress.</value>
		double CurrentDownloadProgress { get; }
		/// <summary>
		/// Gets the downloaded resource.
		/// </summary>
		/// <value>The downloaded resource.</value>
		object TypedDownloadedResource { get; }
		/// <summary>
		/// Gets or sets the total files to be downloaded.
		/// </summary>
		/// <value>The total files should be downloaded.</value>
		int TotalFilesForDownload { get; set; }

		/// <summary>
		/// Gets the string async.
		/// </summary>
		/// <param name='url'>
		/// URL.
		/// </param>
		/// <param name='method'>
		/// Method.
		/// </param>
		/// <param name='parameters'>
		/// Parameters.
		/// </param>
		void GetStringAsync (string url, string method, Dictionary<string, string> parameters);

		/// <summary>
		/// Gets the string async.
		/// </summary>
		/// <param name='url'>
		/// URL.
		/// </param>
		/// <param name='method'>
		/// Method.
		/// </param>
		/// <param name='useGZipPack'>
		/// Bool determines if the response must be compressed.
		/// </param>
		/// <param name='parameters'>
		/// Parameters.
		/// </param>
		void GetStringAsync (string url, string method, bool useGZipPack, Dictionary<string, string> parameters);

		/// <summary>
		/// Gets the cached string from GetStringAsync.
		/// </summary>
		/// <param name='url'>Url.</param>
		/// <param name='method'>Method.</param>
		/// <param name='parameters'>Parameters.</param>
		void GetCachedStringAsync(string url, string method, Dictionary<string, string> parameters);

		/// <summary>
		/// Downloads the file async.
		/// </summary>
		/// <param name='url'>
		/// URL.
		/// </param>
		/// <param name='fileName'>
		/// File name.
		/// </param>
		void DownloadFileAsync (string url, string fileName);

		/// <summary>
		/// Donwloads a game bundle, uncompress it and save it with a new name.
		/// </summary>
		/// <param name="url">Url where the bundle exists to be downloaded.</param>
        void DonwloadGameBundle(string url);

		/// <summary>
		/// Clone this instance.
		/// </summary>
		INetworkManager Clone ();

		/// <summary>
		/// Removes the events handlers.
		/// </summary>
		/// <returns>void</returns>
		void RemoveEventsHandlers ();
	}
}
