// Stands in for the WinForms WebBrowser control (System.Windows.Forms), which .NET on Linux lacks: only the members
// the game uses. It shows no page and never navigates, so Navigated is never raised and nobody is signed in.
using System;

namespace System.Windows.Forms
{
    public delegate void WebBrowserNavigatedEventHandler(object sender, WebBrowserNavigatedEventArgs e);

    public class WebBrowserNavigatedEventArgs : EventArgs
    {
        public Uri Url { get; private set; }
    }

    public class WebBrowser
    {
        public event WebBrowserNavigatedEventHandler Navigated { add { } remove { } }

        public void Navigate(Uri url)
        {
        }
    }
}
