/*
 * Shows one URL in a WebView that fills a navigation page. Both the hardware back button and a
 * Back toolbar item move back through the browser's history instead of leaving the page.
 */
using System;
using EldeLio.Utils;
using Xamarin.Forms;

namespace BelneZa.UI
{
    /// <summary>
    /// Web viewer page just to show a URL.
    /// </summary>
    public class WebviewPage : ContentPage
    {
        private readonly string m_url;
        private WebView m_webView;

        public WebviewPage(string title, string url)
        {
            Title = title;
            m_url = url;
            // An exception from BuildUI is caught and dropped, so constructing the page does not
            // throw.
            try
            {
                BuildUI();
            }
            catch (Exception _)
            {
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            OnBrowserBack();
            // Returning true marks the press as handled, so the page is not popped. When the web
            // view has no history, the press does nothing.
            return true;
        }

        #region BUI

        private void BuildUI()
        {
            NavigationPage.SetHasNavigationBar(this, true);

            var mainStack = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Green,
            };

            m_webView = new WebView()
            {
                WidthRequest = 1000,
                HeightRequest = 1000,
            };
            m_webView.Navigating += WebViewOnNavigating;
            // The string is converted implicitly to a URL web view source.
            m_webView.Source = m_url;

            mainStack.Children.Add(m_webView);

            Content = mainStack;

            // Back toolbar item
            var backToolbarItem = new ToolbarItem(Xlt.M("WORD_BACK", "Back"), null, OnBrowserBack)
            {
                Order = ToolbarItemOrder.Primary,
            };
            // The toolbar item runs the same OnBrowserBack as the hardware back button.
            ToolbarItems.Add(backToolbarItem);
        }

        private void OnBrowserBack()
        {
            if (m_webView.CanGoBack)
            {
                m_webView.GoBack();
            }
        }

        private void WebViewOnNavigating(object sender, WebNavigatingEventArgs args)
        {
        }

        #endregion
    }
}
