// Stand-in for the Android host: Android.Webkit.WebView keeps the HTML it was given and shows it as
// plain text.
using System.Net;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    public class WebView : ViewGroup
    {
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Html { get; private set; }
        public string Text => Html == null ? "" : WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(Html, "<(style|script)[^>]*>.*?</\\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase), "<[^>]+>", " ")).Trim();

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) { Html = data; }
    }
}
