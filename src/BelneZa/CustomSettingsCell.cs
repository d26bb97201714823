/*
 * Builds a settings list row with a bold heading above smaller detail text on the left and a short
 * value label on the right. The three labels bind by name to the Label, DetailText and Value
 * properties of the row's binding context.
 */
#nullable enable
using Xamarin.Forms;

namespace BelneZa
{
	/// <summary>
	/// Settings list item rendering.
	/// </summary>
	public class CustomSettingsCell : ViewCell
	{
		/// <summary>
		/// Suggested row height for lists that use this cell; the cell's own code never reads it.
		/// </summary>
		public const int DefaultRowHeight = 72;

		public CustomSettingsCell()
		{
			var mainBox = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(8, 2, 8, 2)
			};

			var labelBox = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Spacing = 0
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
				FontSize = Uis.NormalFontSize * 0.9,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				LineBreakMode = LineBreakMode.TailTruncation
			};

			detail.SetBinding(Label.TextProperty, "DetailText");
			labelBox.Children.Add(label);
			labelBox.Children.Add(detail);

			var value = new Label
			{
				FontSize = Uis.NormalFontSize * 0.8,
				MinimumWidthRequest = 60,
				HorizontalOptions = LayoutOptions.End,				
				VerticalOptions = LayoutOptions.CenterAndExpand
			};

			// The value text is set only through this binding, so the binding context must expose
			// a Value property for anything to show; the 60-unit minimum width keeps this column
			// from collapsing beside the expanding label box.
			value.SetBinding(Label.TextProperty, "Value");

			mainBox.Children.Add(labelBox);
			mainBox.Children.Add(value);

			View = mainBox;
		}
	}
}
