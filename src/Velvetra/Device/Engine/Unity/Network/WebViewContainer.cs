/*
 * Fetches a page through Unity's WWW and, when the request finishes, raises GetResponse with a Uri
 * built from the request's URL. Both Show overloads end in the same coroutine on the scene, and
 * Close does nothing.
 */
using System;
using System.Collections;
using Velvetra.Device.Engine.Network;
using UnityEngine;

namespace Velvetra.Device.Engine.Unity.Network
{
    public class WebViewContainer : IWebView
    {
        private WWW _www;

        private MonoBehaviour _scene;

        public WebViewContainer(MonoBehaviour scene)
        {
            _scene = scene;
        }

        private GetResponseCompleted _getResponseCompleted;

        public event GetResponseCompleted GetResponse
        {
            add { _getResponseCompleted += value; }
            remove { _getResponseCompleted -= value; }
        }

        public void Show(Uri uri)
        {
            _www = new WWW(uri.AbsoluteUri);
            _scene.StartCoroutine(WebView());
        }

        private IEnumerator WebView()
        {
            yield return _www;
            // Raised whether or not the request failed, with a null sender.
            if (_getResponseCompleted != null)
                _getResponseCompleted(null, new NavigationArgs { Uri = new Uri(_www.url) });
        }

        public void Close()
        {
            
        }

        /// <summary>
        /// This container has no window, so the size and alignment are not used.
        /// </summary>
        public void Show(Uri uri, int width, int height, VerticalAlignment verticalAlignment)
        {
            Show(uri);
        }
    }
}
