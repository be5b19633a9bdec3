using System;

namespace Velvetra.Device.Engine.Network
{
	/// <summary>
	/// Occurs when the navegation had started.
	/// </summary>
	public delegate void GetResponseCompleted (object sender, NavigationArgs e);

	/// <summary>
	/// Interface where a way of displaying a view is defined.
	/// </summary>
	public interface IWebView
	{
		/// <summary>
		/// Occurs when we get a response.
		/// </summary>
		event GetResponseCompleted GetResponse;
		/// <summary>
		/// Shows a WebView with the specified uri.
		/// </summary>
		void Show(Uri uri);
		/// <summary>
		/// Show the specified uri, width, height and verticalAlignment.
		/// </summary>
		/// <param name="uri">The URL starting page.</param>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		/// <param name="verticalAlignment">Vertical alignment.</param>
        void Show(Uri uri, int width, int height, VerticalAlignment verticalAlignment);
		/// <summary>
		/// This method closes the Webview.
		/// </summary>
		void Close();
	}
}
