#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using EldeLio.AppUtils;
using EldeLio.Utils;

namespace BelneZa
{
	/// <summary>
	/// An individual list item with multiple selection capabilities.
	/// </summary>
	public class CheckListItem : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler? PropertyChanged;

		/// <summary>
		/// Optional key.
		/// </summary>
		public long Key { get; set; }

		/// <summary>
		/// Label text.
		/// </summary>
		public string Label { get; set; }

		/// <summary>
		/// Optional further details text.
		/// </summary>
		public string? DetailText { get; set; }

		/// <summary>
		/// Selected state.
		/// </summary>
		public bool IsChecked
		{
			get
			{
				return m_isChecked;
			}

			set
			{
				m_isChecked = value;

				if (this.PropertyChanged != null)
				{
					// Raises a change for "ImageSource", not "IsChecked", because the cell binds
					// its image to ImageSource. It is raised on every set, even when the value
					// doesn't change.
					this.PropertyChanged(this, new PropertyChangedEventArgs("ImageSource"));
				}
			}
		} private bool m_isChecked;

		/// <summary>
		/// Auxiliary storage of related info.
		/// </summary>
		public object? Data { get; set; }
		
		/// <summary>
		/// Checked state image.
		/// </summary>
		public string? CheckedImageSource { get; set; }

		/// <summary>
		/// Unchecked state image.
		/// </summary>
		public string? UncheckedImageSource { get; set; }

		/// <summary>
		/// Whether this item has additional details text.
		/// </summary>
		public bool HasDetailText
		{
			get
			{
				// Drives the detail label's visibility in CustomListCell. A detail of only
				// whitespace counts as none and hides the label.
				return !string.IsNullOrWhiteSpace (DetailText);
			}
		}

		/// <summary>
		/// Current state image.
		/// </summary>
		public string? ImageSource
		{
			get
			{
				// Derived from IsChecked, so the IsChecked setter's notification is what refreshes
				// the image.
				return IsChecked ? CheckedImageSource : UncheckedImageSource;
			}
		}

		/// <summary>
		/// Empty constructor
		/// </summary>
		public CheckListItem()
		{
			Key = 0;
			Label = string.Empty;
			DetailText = null;
			IsChecked = false;
			// Default image names. They must match image resources shipped with the app.
			CheckedImageSource = "item_checked_128.png";
			UncheckedImageSource = "item_unchecked_128.png";
			Data = null;
			
			IsChecked = false;
		}


		/// <summary>
		/// Full constructor.
		/// </summary>
		/// <param name="key">key</param>
		/// <param name="label">label</param>
		/// <param name="isChecked">selected state</param>
		/// <param name="detail">details text</param>
		/// <param name="checkedImage">checked state image</param>
		/// <param name="uncheckedImage">unchecked state image</param>
		public CheckListItem(long key, string label, bool isChecked, string? detail = null, string? checkedImage = "item_checked_128.png", string? uncheckedImage = "item_unchecked_128.png")
		{
			Key = key;
			Label = label;
			IsChecked = isChecked;
			DetailText = detail;
			CheckedImageSource = checkedImage;
			UncheckedImageSource = uncheckedImage;
			Data = null;
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>Label</returns>
		public override string ToString()
		{
			return (Label);
		}
	}

	/// <summary>
	/// Args for CheckListPage Accepted event.
	/// </summary>
	public class CheckListResultEventArgs : EventArgs
	{
		public List<CheckListItem> Items;

		public CheckListResultEventArgs(List<CheckListItem> items)
		{
			Items = items;
		}
	}

	/// <summary>
	/// Generic list selection with multiple check states, optional all on,
	/// all off and disp only box.
	/// </summary>
	public class CheckListPage : ContentPage
	{
		/// <summary>
		/// Starts with a no-op handler, so raising the event needs no subscriber.
		/// </summary>
		public event EventHandler<CheckListResultEventArgs>? Accepted = (a, b) => { };

		private ListView m_listView;
		private Button m_allOnButton;
		private Button m_allOffButton;
		private Button m_acceptButton;
		private Label m_statusLabel;

		private readonly List<CheckListItem> m_allItems;
		private List<CheckListItem> m_visibleItems;
		private string m_filterText = string.Empty;

		/// <summary>
		/// Full constructor.
		/// </summary>
		/// <param name="items">list of items</param>
		/// <param name="title">page title</param>
		/// <param name="allowFilter">whether to allow user to filter through the displayed items</param>
		public CheckListPage(List<CheckListItem> items, string? title = null, bool allowFilter = false)
		{
			// Must run first. It creates the list view, buttons, status label and the filter
			// toolbar item that the lines below use.
			BuildUI();

			string newTitle = Xlt.M("MSG_PLEASE_SELECT", "Please select");

			if (!string.IsNullOrWhiteSpace(title))
			{
				newTitle = title;
			}

			this.Title = newTitle;
			// Keeps the caller's list by reference. Toggling changes the caller's own items, and
			// Accepted hands back this same list.
			m_allItems = items;
			m_visibleItems = GetFilteredList(m_allItems, m_filterText);

			if (!allowFilter)
			{
				ToolbarItems.Clear();
			}

			m_listView.ItemsSource = m_visibleItems;
			m_listView.ItemSelected += ItemsListViewItemSelected;

			m_acceptButton.Clicked += (sender, args) =>
			{
				SelectionAccepted();
			};

			m_allOnButton.Clicked += (sender, args) =>
			{
				SetAllStates(true);
			};

			m_allOffButton.Clicked += (sender, args) =>
			{
				SetAllStates(false);
			};

			TranslateUi();
			ResizeUi();
		}

		/// <summary>
		/// Selection accepted.
		/// </summary>
		private void SelectionAccepted()
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				try
				{
					// PopAsync is not awaited, so Accepted fires while the page is still leaving.
					// Any exception from either call is swallowed.
					this.Navigation.PopAsync();
					// Passes every item, including ones hidden by the current filter, so hidden
					// selections are reported too.
					Accepted?.Invoke(this, new CheckListResultEventArgs(m_allItems));
				}
				catch (Exception)
				{
				}
			});
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			ResizeUi();
		}

		private void TranslateUi()
		{
			UIUtils.Buttonize(m_allOnButton, 2, 2);
			UIUtils.Buttonize(m_allOffButton, 2, 2);
			UIUtils.Buttonize(m_acceptButton, 2, 2);
		}

		/// <summary>
		/// Using inefficient but direct-to-the-point approach.
		/// </summary>
		/// <param name="allItems">all items</param>
		/// <param name="filterText">filter text</param>
		/// <returns>filtered result</returns>
		private static List<CheckListItem> GetFilteredList(List<CheckListItem> allItems, string filterText)
		{
			var newList = new List<CheckListItem> ();

			// A filter that is null or only whitespace becomes empty, and an empty filter lets
			// every item through.
			if (string.IsNullOrWhiteSpace (filterText))
			{
				filterText = string.Empty;
			}

			// Both sides are upper-cased, so the match ignores case. For example, the filter "ab"
			// matches the label "Cab".
			filterText = filterText.ToUpper ();

			foreach (var item in allItems)
			{
				if (string.IsNullOrEmpty (filterText) ||
					item.Label.ToUpper().Contains (filterText) ||
					(!string.IsNullOrEmpty (item.DetailText) && item.DetailText.ToUpper().Contains (filterText)))
				{
					newList.Add (item);
				}
			}
			return (newList);
		}

		/// <summary>
		/// CheckListItem selected.
		/// </summary>
		private void ItemsListViewItemSelected(object? sender, SelectedItemChangedEventArgs e)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				try
				{
					CheckListItem? item = e.SelectedItem as CheckListItem;

					if (item != null)
					{
						// Tapping a row flips its state. Changing IsChecked refreshes the image
						// through the ImageSource notification.
						item.IsChecked = !item.IsChecked;
					}
					//<- just to clear out the (highlight) selection
					m_listView.SelectedItem = null;
				}
				catch (Exception)
				{
				}
			});
		}

		/// <summary>
		/// Set selected states of all items.
		/// </summary>
		/// <param name="state">true or false</param>
		private void SetAllStates(bool state)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				try
				{
					//-> temporarily remove the source list (a bug in Xamarin.Forms UWP)
					m_listView.ItemsSource = null;

					// Only the currently visible (filtered) items change. Items hidden by the
					// filter keep their state.
					foreach (var item in m_visibleItems)
					{
						item.IsChecked = state;
					}

					m_listView.ItemsSource = m_visibleItems;
				}
				catch (Exception)
				{
				}
			});
		}

		/// <summary>
		/// Attempt a filter operation.
		/// </summary>
		private async void OnFilterOptionClicked()
		{
			string text = await UIUtils.InputText(
				Xlt.M ("MSG_ENTER_SEARCH_TEXT", "Enter a search phrase"),
				Xlt.M("WORD_FILTER", "Filter"),
				m_filterText,
				UIUtils.EInputKbdType.Default);

			// A null result leaves the current filter as it was. An empty string clears the filter
			// and shows all items.
			if (text != null)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					m_filterText = text;
					// Rebuilds the visible list from all items each time, so filters are never
					// stacked on an earlier result.
					m_visibleItems = GetFilteredList(m_allItems, m_filterText);
					m_listView.ItemsSource = m_visibleItems;
				});
			}
		}

		private void BuildUI()
		{
			NavigationPage.SetHasNavigationBar(this, true);

			// Top padding is 4, or 24 on iOS.
			int topPad = 4;

			if (Device.RuntimePlatform == Device.iOS)
			{
				topPad += 20;
			}

			var mainPanel = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(4, topPad, 4, 0)
			};

			m_listView = new ListView
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				RowHeight = (int)(56 * Uis.Scale),
				WidthRequest = 600,
				ItemTemplate = new DataTemplate(typeof(CustomListCell))
			};

			var buttonsBox = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(12, 4, 12, 4),
			};

			m_allOnButton = new Button
			{
				Image = "sign_plus_32.png",
				HorizontalOptions = LayoutOptions.Start
			};

			m_allOffButton = new Button
			{
				Image = "sign_minus_32.png",
				HorizontalOptions = LayoutOptions.Start
			};

			m_acceptButton = new Button
			{
				Text = Xlt.M("WORD_ACCEPT", "Accept"),
				WidthRequest = 200,
				HorizontalOptions = LayoutOptions.End
			};

			// An empty label that fills and expands. It pushes the accept button to the right end
			// of the row.
			var separator = new Label
			{
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			buttonsBox.Children.Add(m_allOnButton);
			buttonsBox.Children.Add(m_allOffButton);
			buttonsBox.Children.Add(separator);
			buttonsBox.Children.Add(m_acceptButton);

			var statusBox = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};

			m_statusLabel = new Label
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				TextColor = Color.Gray,
				FontSize = Uis.NormalFontSize,
				LineBreakMode = LineBreakMode.TailTruncation
			};

			statusBox.Children.Add(m_statusLabel);

			mainPanel.Children.Add(m_listView);
			mainPanel.Children.Add(buttonsBox);
			mainPanel.Children.Add(statusBox);

			Content = mainPanel;

			//-> filter option at toolbar
			var filterOption = new ToolbarItem(
				Xlt.M("WORD_FILTER", "Filter"),
				null,
				new Action(OnFilterOptionClicked),
				ToolbarItemOrder.Default,
				0)
			{
				Order = ToolbarItemOrder.Primary
			};

			this.ToolbarItems.Add(filterOption);
		}

		/// <summary>
		/// Apply visual attributes resize in case of display dens change etc.
		/// </summary>
		private void ResizeUi()
		{
			// Posted to the main thread, so it runs after the constructor or OnAppearing has
			// returned.
			Device.BeginInvokeOnMainThread(() =>
			{
				m_listView.RowHeight = (int)(64 * Uis.Scale);
				m_statusLabel.FontSize = Uis.NormalFontSize;
			});
		}

		/// <summary>
		/// Custom list item rendering.
		/// </summary>
		public class CustomListCell : ViewCell
		{
			/// <summary>
			/// Bindings use property names as strings. Renaming ImageSource, Label, DetailText or
			/// HasDetailText in CheckListItem breaks them silently.
			/// </summary>
			public CustomListCell()
			{
				var wrapper = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Padding = new Thickness(0, 2, 0, 2)
				};

				var image = new Image
				{
					WidthRequest = (int)(48 * Uis.Scale),
					HeightRequest = (int)(48 * Uis.Scale)
				};
				image.SetBinding(Image.SourceProperty, "ImageSource");

				var labelBox = new StackLayout
				{
					Orientation = StackOrientation.Vertical,
					HorizontalOptions = LayoutOptions.StartAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand
				};

				var label = new Label
				{
					FontSize = Uis.BigFontSize,
					FontAttributes = FontAttributes.Bold,
					HorizontalOptions = LayoutOptions.StartAndExpand,
					LineBreakMode = LineBreakMode.TailTruncation
				};

				label.TextColor = UIAttr.GetUiColor(UIAttr.EUiElement.Heading);
				label.SetBinding(Label.TextProperty, "Label");

				var detail = new Label
				{
					FontSize = Uis.NormalFontSize,
					HorizontalOptions = LayoutOptions.StartAndExpand,
					LineBreakMode = LineBreakMode.TailTruncation
				};

				detail.TextColor = UIAttr.GetUiColor(UIAttr.EUiElement.Text);
				detail.SetBinding(Label.TextProperty, "DetailText");
				detail.SetBinding(IsVisibleProperty, "HasDetailText");

				labelBox.Children.Add(label);
				labelBox.Children.Add(detail);
				wrapper.Children.Add(image);
				wrapper.Children.Add(labelBox);

				View = wrapper;
			}
		}
	}
}
