/*
 * Wraps a UIWebView that scales pages to fit and detects all data types; Load requests the given
 * URL in it.
 */
using Foundation;
using System;
using UIKit;

namespace Shared
{
	public class WebView : View
	{
		UIWebView uiWebView
		{
			get
			{
				return base.uiView as UIWebView;
			}
			set
			{
				base.uiView = value;
			}
		}
		public WebView()
		{
			uiWebView = new UIWebView();
			uiWebView.ScalesPageToFit = true;
			uiWebView.DataDetectorTypes = UIDataDetectorType.All;
		}
		public void Load(String url)
		{
			uiWebView.LoadRequest(NSUrlRequest.FromUrl(NSUrl.FromString(url)));
		}
	}
}
