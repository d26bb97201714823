/*
 * Builds a tile control on an AbsoluteLayout that overlays four views: an image in the top-left
 * corner, a bold centered label, a small footer at the bottom-left and an alert badge at the
 * top-right. Most public properties pass straight through to those child views, so BuildUI must
 * create the views before any property is touched. The tile's background color is worked out in
 * one place, UpdateBackgroundColor, from the enabled flag and the alert level. It is applied again
 * whenever either of those changes and on each size allocation.
 */
using Xamarin.Forms;

namespace BelneZa.Controls
{
    public class OptionTile : AbsoluteLayout
    {
        public enum EAlertLevel
        {
            NoAlert,
            Warning,
            Danger,
        }

        private Image m_image;
        private Label m_label;
        private Label m_footer;
        private Label m_alert;
        /// <summary>
        /// Starts as NoAlert, the enum's first value, so a new tile uses the normal color.
        /// </summary>
        private EAlertLevel m_alertLevel;
        private bool m_enabled = true;

        public ImageSource ImageSource
        {
            get => m_image.Source;
            set => m_image.Source = value;
        }

        public string LabelText
        {
            get => m_label.Text;
            set => m_label.Text = value;
        }

        public Color LabelColor
        {
            get => m_label.TextColor;
            set => m_label.TextColor = value;
        }

        public string FooterText
        {
            get => m_footer.Text;
            set => m_footer.Text = value;
        }

        public Color FooterColor
        {
            get => m_footer.TextColor;
            set => m_footer.TextColor = value;
        }

        public string AlertText 
        {
            // The getter trims the padding that the setter adds, so it also drops any spaces the
            // caller put at either end of the text.
            get => m_alert.Text.Trim();
            set
            {
                // Two spaces on each side widen the label so its background shows around the text,
                // e.g. "3" becomes "  3  ". A null value yields four spaces and a hidden badge.
                m_alert.Text = "  " + value + "  ";
                // Blank or null text hides the badge instead of showing an empty colored block.
                m_alert.IsVisible = !string.IsNullOrWhiteSpace(value);
            }
        }

        public Color AlertColor 
        {
            get => m_alert.TextColor;
            set => m_alert.TextColor = value;
        }

        public Color AlertBackgroundColor
        {
            get => m_alert.BackgroundColor;
            set => m_alert.BackgroundColor = value;
        }

        public double ImageSize
        {
            get => m_image.HeightRequest;
            // Keeps the image square: both requests take the same value, and the getter reads only
            // the height.
            set
            {
                m_image.HeightRequest = value;
                m_image.WidthRequest = value;
            }
        }

        /// <summary>
        /// Hides the inherited color behind a private setter, so outside code sets colors through
        /// the four BackgroundColor* properties and the tile's state.
        /// </summary>
        public new Color BackgroundColor
        {
            get => base.BackgroundColor;
            private set => base.BackgroundColor = value;
        }

        /// <summary>
        /// Changing any of these four colors does not repaint at once. The new value shows on the
        /// next change of Enabled or AlertLevel, or on the next size allocation.
        /// </summary>
        public Color BackgroundColorNormal { get; set; }

        public Color BackgroundColorDisabled { get; set; }

        public Color BackgroundColorWarning { get; set; }

        public Color BackgroundColorDanger { get; set; }

        public bool Enabled 
        {
            get => m_enabled;
            set
            {
                m_enabled = value;
                UpdateBackgroundColor();
            }
        }

        public EAlertLevel AlertLevel
        {
            get => m_alertLevel;
            set
            {
                m_alertLevel = value;
                UpdateBackgroundColor();
            }
        }

        public OptionTile()
            : base()
        {
            // BuildUI has to run first, because every property set below writes into a child view
            // that it creates.
            BuildUI();

            // The colors are assigned before Enabled, so the UpdateBackgroundColor call that
            // Enabled triggers reads these values.
            BackgroundColorNormal = Color.FromHex("#90C8E7");
            BackgroundColorDisabled = Color.FromHex("999999");
            BackgroundColorWarning = Color.Orange;
            BackgroundColorDanger = Color.Red;

            ImageSource = null;
            ImageSize = 25 * Uis.Scale;
            LabelText = "--";
            LabelColor = Color.White;
            FooterText = string.Empty;
            FooterColor = Color.White;
            AlertText = string.Empty;
            AlertColor = Color.White;
            AlertBackgroundColor = Color.Red;
            Enabled = true;
        }

        /// <summary>
        /// Disabled wins over any alert level: a disabled tile set to Danger still gets
        /// BackgroundColorDisabled. When the tile is enabled, Warning and Danger pick their own
        /// colors, and any other level, including NoAlert, falls back to the normal color.
        /// </summary>
        private void UpdateBackgroundColor()
        {
            var color = BackgroundColorNormal;
            if (!m_enabled)
            {
                color = BackgroundColorDisabled;
            }
            else
            {
                switch (m_alertLevel)
                {
                    case EAlertLevel.Warning:
                        color = BackgroundColorWarning;
                        break;

                    case EAlertLevel.Danger:
                        color = BackgroundColorDanger;
                        break;

                    default:
                        color = BackgroundColorNormal;
                        break;
                }
            }
            BackgroundColor = color;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Applying the color again here means colors changed since the last state change
            // appear once the tile is laid out.
            UpdateBackgroundColor();
        }

        #region BUI

        /// <summary>
        /// Positions mix units. The image sits at absolute (2,2) and the label is centered by
        /// proportional position (0.5,0.5). The footer sits 2 units from the left with a
        /// proportional y of 1, the bottom edge, and the alert uses proportional (1,0), the
        /// top-right corner. All four views size themselves.
        /// </summary>
        private void BuildUI()
        {
            HorizontalOptions = LayoutOptions.CenterAndExpand;

            m_image = new Image
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
            };
            AbsoluteLayout.SetLayoutBounds(
                m_image, 
                new Rectangle(2, 2, 
                AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            m_label = new Label()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
            m_label.FontSize = Uis.BiggerFontSize;
            m_label.FontAttributes = FontAttributes.Bold;
            m_label.HorizontalTextAlignment = TextAlignment.Center;
            m_label.Margin = new Thickness(4, 1);
            AbsoluteLayout.SetLayoutFlags(m_label, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(
                m_label, 
                new Rectangle(0.5, 0.5, 
                AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            m_footer = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.End,
            };
            m_footer.FontSize = Uis.MicroFontSize;
            AbsoluteLayout.SetLayoutFlags(m_footer, AbsoluteLayoutFlags.YProportional);
            AbsoluteLayout.SetLayoutBounds(
                m_footer, 
                new Rectangle(2, 1, 
                AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            m_alert = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            AbsoluteLayout.SetLayoutFlags(m_alert, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(
                m_alert, 
                new Rectangle(1, 0, 
                AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            m_alert.IsVisible = false;

            Children.Add(m_image);
            Children.Add(m_label);
            Children.Add(m_footer);
            // Added last so the badge is drawn above the other views where they overlap.
            Children.Add(m_alert);
        }

        #endregion
    }
}
