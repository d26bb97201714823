using Xamarin.Forms;

namespace BelneZa
{
	/// <summary>
	/// Progress bar.
	/// </summary>
	public class ProgressBox : StackLayout
	{
		/// <summary>
		/// Progress property (0.0 - 1.0).
		/// </summary>
		public double Progress
		{
			get
			{
				return m_progress;
			}
			set
			{
				// Clamped to 0.0 through 1.0. For example, 1.7 becomes 1.0 and -0.2 becomes 0.0.
				m_progress = value;

				if (m_progress < 0.0)
				{
					m_progress = 0.0;
				}
				else if (m_progress > 1.0)
				{
					m_progress = 1.0;
				}

				// The bar width is a fraction of the box width. For example, 300 * 0.25 = 75.
				m_box.WidthRequest = Width * m_progress;
				ForceLayout ();
			}
		} private double m_progress;

		/// <summary>
		/// Bar height.
		/// </summary>
		public double BarHeight
		{
			get
			{
				return (m_barHeight);
			}
			set
			{
				m_barHeight = value;
				m_box.HeightRequest = m_barHeight;
				ForceLayout ();
			}
		} private double m_barHeight;

		private Label m_box;

		/// <summary>
		/// Empty default constructor.
		/// </summary>
		public ProgressBox()
		{
			m_progress = 0;
			m_barHeight = 6;
			BuildUI ();
		}

		/// <summary>
		/// Allocate size.
		/// </summary>
		/// <param name="width">width</param>
		/// <param name="height">height</param>
		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			// Reapplies the bar width once the real width is known. A progress value set before
			// layout would otherwise use the width from before layout.
			m_box.WidthRequest = Width * m_progress;
		}

		/// <summary>
		/// Stack layout with one label element.
		/// </summary>
		private void BuildUI()
		{
			// A Label used as a plain colored bar. Start alignment lets the width request show a
			// partial fill.
			m_box = new Label
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				HeightRequest = m_barHeight,
				BackgroundColor = Color.Accent
			};

			this.Children.Add(m_box);
		}
	}
}
