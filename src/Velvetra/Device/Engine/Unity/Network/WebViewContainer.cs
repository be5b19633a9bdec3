using System;
using System.Collections;
using Velvetra.Device.Engine.Network;
using UnityEngine;

namespace Velvetra.Device.Engine.Unity.Network
{
    /// <summary>
    /// Minimal IWebView that fetches a page and reports the result through GetResponse.
    /// </summary>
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
            // Only the path part of uri is used; the scheme, host and query are dropped.
            _www = new WWW(uri.AbsolutePath);
            _scene.StartCoroutine(WebView());
        }

        private IEnumerator WebView()
        {
            yield return _www;
            if (_getResponseCompleted != null)
                _getResponseCompleted(null, new NavigationArgs { Uri = new Uri(_www.text) });
        }

        public void Close()
        {
            
        }

        public void Show(Uri uri, int width, int height, VerticalAlignment verticalAlignment)
        {
            throw new NotSupportedException();
        }
    }
}
