#nullable enable
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using EldeLio.AppUtils;
using EldeLio.Utils;

namespace BelneZa
{
	/// <summary>
	/// Raised with the row picked on a SelListPage.
	/// </summary>
	public class SelListEventArgs : EventArgs
	{
		public SelListItem SelectedItem { get; private set; }

		public SelListEventArgs(SelListItem selectedItem)
		{
			SelectedItem = selectedItem;
		}
	}

	/// <summary>
	/// Generic single selection list. Unless asked to close on a pick, the page stays open and the
	/// caller decides what comes next.
	/// </summary>
	public class SelListPage : ContentPage
	{
		public event EventHandler<SelListEventArgs> ItemSelected = (a, b) => { };

		private ListView m_listView;

		public SelListPage(List<SelListItem> items, string? title = null, bool closeOnSelect = false)
		{
			m_listView = new ListView
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				RowHeight = (int)(CustomSettingsCell.DefaultRowHeight * Uis.Scale),
				ItemTemplate = new DataTemplate(typeof(CustomSettingsCell)),
				ItemsSource = items
			};
			Content = new StackLayout { Padding = new Thickness(4), Children = { m_listView } };
			NavigationPage.SetHasNavigationBar(this, true);
			this.Title = string.IsNullOrWhiteSpace(title) ? Xlt.M("MSG_PLEASE_SELECT", "Please select") : title;

			m_listView.ItemTapped += (sender, e) =>
			{
				//<- just to clear out the (highlight) selection
				m_listView.SelectedItem = null;
				if (e.Item is SelListItem item)
				{
					if (closeOnSelect)
						Navigation.PopAsync();
					ItemSelected?.Invoke(this, new SelListEventArgs(item));
				}
			};
		}
	}
}
