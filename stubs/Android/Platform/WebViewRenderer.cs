// Stand-in for Android's WebView (Android.Webkit) and Xamarin.Forms' WebViewRenderer: setting a
// source raises Navigating (cancellable) and Navigated as the browser would. Pages on this machine
// (127.0.0.1, localhost) are fetched, following HTTP redirects, and their text kept for the screen;
// any other address ends as not loaded (Navigated with a failure result).
using System;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AWebView = Android.Webkit.WebView;

[assembly: ExportRenderer(typeof(WebView), typeof(WebViewRenderer))]

namespace Android.Webkit
{
    public class WebView : Views.View
    {
        public WebView(Context context) : base(context)
        {
        }

        public string Url { get; internal set; }

        /// <summary>"loading", "loaded" or "not loaded".</summary>
        public string State { get; internal set; }

        /// <summary>The page's text without its markup.</summary>
        public string Text { get; internal set; }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class WebViewRenderer : ViewRenderer<WebView, AWebView>
    {
        private const string AssetBaseUrl = "file:///android_asset/";
        private static readonly HttpClient s_http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        private int _load;

        public WebViewRenderer(Context context) : base(context)
        {
        }

        protected override AWebView CreateNativeControl() => new AWebView(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                e.NewElement.PropertyChanged += (s, a) =>
                {
                    if (a.PropertyName == WebView.SourceProperty.PropertyName)
                    {
                        Load();
                    }
                };
                Load();
            }
        }

        private async void Load()
        {
            int load = ++_load;
            string url = (Element.Source as UrlWebViewSource)?.Url;
            string html = (Element.Source as HtmlWebViewSource)?.Html;
            if (html != null)
            {
                url = (Element.Source as HtmlWebViewSource).BaseUrl ?? AssetBaseUrl;
            }
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            for (int hops = 0; ; hops++)
            {
                var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                Element.SendNavigating(navigating);
                if (navigating.Cancel || load != _load)
                {
                    return;
                }
                Control.Url = url;
                Control.State = "loading";
                Control.Text = null;
                var result = WebNavigationResult.Failure;
                // An HtmlWebViewSource counts as loaded at once under its BaseUrl, or the asset
                // root when that is null, and nothing the markup references is fetched; Android's
                // WebView renders the markup and loads its scripts, styles and images.
                if (html != null)
                {
                    result = WebNavigationResult.Success;
                }
                else if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && uri.IsLoopback && uri.Scheme.StartsWith("http"))
                {
                    try
                    {
                        using HttpResponseMessage response = await s_http.GetAsync(uri);
                        if (load != _load)
                        {
                            return;
                        }
                        if ((int)response.StatusCode / 100 == 3 && response.Headers.Location != null && hops < 10)
                        {
                            url = new Uri(uri, response.Headers.Location).ToString();
                            continue;
                        }
                        html = await response.Content.ReadAsStringAsync();
                        result = WebNavigationResult.Success;
                    }
                    catch (HttpRequestException)
                    {
                    }
                }
                if (load != _load)
                {
                    return;
                }
                Control.State = result == WebNavigationResult.Success ? "loaded" : "not loaded";
                // State and Text have no counterpart on Android's WebView, which draws the page;
                // here they let the host show the page as plain text.
                Control.Text = html == null ? null : PlainText(html);
                Element.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, result));
                return;
            }
        }

        private static string PlainText(string html)
        {
            string text = Regex.Replace(html, @"<(script|style|head)\b.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<(br|/p|/div|/h\d|/li|/tr)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
            return Regex.Replace(Regex.Replace(text, @"[ \t\r]+", " "), @"\s*\n\s*", "\n").Trim();
        }
    }
}
