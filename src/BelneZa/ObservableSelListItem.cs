/*
 * Adds change notification to SelListItem, so bound cells redraw their texts only when a caller
 * reports a change through one of the two methods.
 */
#nullable enable
using System.ComponentModel;
using EldeLio.AppUtils;

namespace BelneZa
{
	/// <summary>
	/// Incorporates light-weight observable version of SelListItem.
	/// </summary>
	public class ObservableSelListItem : SelListItem, INotifyPropertyChanged
	{
		public ObservableSelListItem(long key, string label, string detail) : base(key, label, detail)
		{

		}

		public event PropertyChangedEventHandler? PropertyChanged;

		public void DispPropertiesChanged()
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Label"));
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DetailText"));
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
		}

		/// <summary>
		/// Raises only the Value notification, so the heading and detail keep their current text.
		/// </summary>
		public void ValueChanged()
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
		}
	}
}
