/*
 * Base class that raises PropertyChanged for property setters that go through SetProperty.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CyreTo.Controls
{
	public class ObservableBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Returns false and raises nothing when object.Equals finds the values equal, which
		/// includes two nulls. CallerMemberName supplies the property name.
		/// </summary>
		protected bool SetProperty<T>(ref T storage, T value,
			[CallerMemberName] string propertyName = null)
		{
			if (Equals(storage, value))
				return false;

			storage = value;
			OnPropertyChanged(propertyName);

			return true;
		}

		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
			=> PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}
