/*
 * Shows a payment page in an injected web view at the width, height and alignment fixed at
 * construction. It raises OnGetResponseCompleted once, when the view reports its first response
 * after Show. Show attaches the response handler, while Hide detaches it and closes the view. The
 * event carries plain EventArgs with no response data.
 */
namespace Velvetra.Device.Engine.Services
{
    using System;

    using Velvetra.Device.Engine.Network;

    public class PaymentController
    {
        #region EventHandler
        public event GetResponseComplete OnGetResponseCompleted
        {
            add { _getResponseCompleted += value; }
            remove { _getResponseCompleted -= value; }
        }
        #endregion EventHandler

        #region Delegates
        public delegate void GetResponseComplete(object sender, EventArgs e);
        #endregion Delegates

        #region Fields
        private IWebView _webView;
        private int _height;
        private int _width;
        private VerticalAlignment _verticalAlignment;

        /// <summary>
        /// Public backing delegate for OnGetResponseCompleted, so code outside the class can also
        /// invoke or replace it directly.
        /// </summary>
        public GetResponseComplete _getResponseCompleted;
        #endregion Fields

        #region Methods (Public)
        public PaymentController(IWebView webView, int width, int height, VerticalAlignment verticalAlignment)
        {
            _webView = webView;
            _width = width;
            _height = height;
            _verticalAlignment = verticalAlignment;
        }

        public void Show(Uri paymentURI)
        {
            _webView.Show(paymentURI, _width, _height, _verticalAlignment);
            // The handler is attached after Show and is detached again on the first response or
            // on Hide.
            _webView.GetResponse += new GetResponseCompleted(_webView_GetResponse);
        }

        public void Hide()
        {
            _webView.GetResponse -= new GetResponseCompleted(_webView_GetResponse);
            _webView.Close();
        }
        #endregion Methods (Public)

        #region ComponentsEvents
        private void _webView_GetResponse(object sender, NavigationArgs e)
        {
 	        // Detaching first means a second navigation response during the same Show does not
 	        // raise the event again.
 	        _webView.GetResponse -= new GetResponseCompleted(_webView_GetResponse);
            // Broadcast the message to all subscribers
            if (_getResponseCompleted != null)
            {
                _getResponseCompleted(this, new EventArgs());
            }
        }
        #endregion ComponentsEvents
    }
}
