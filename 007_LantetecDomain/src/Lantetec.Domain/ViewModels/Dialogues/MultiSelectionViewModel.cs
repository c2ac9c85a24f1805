/*
 * A generic bindable holder for a list of candidate values and the chosen subset, raising a change
 * notification for each property.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alvono.Forms.ViewModels.Base;
namespace Lantetec.Domain.ViewModels
{
	public class MultiSelectionViewModel<T> : ViewModelBase
	{

		private ObservableCollection<T> list = new ObservableCollection<T>();
		/// <summary>
		/// Selected is null until it is assigned, and only a different list instance raises the
		/// notification.
		/// </summary>
		private List<T> selected;

		public ObservableCollection<T> List
		{
			get => list;
			private set
			{
				if (object.Equals(List, value))
				{
					return;
				}

				list = value;
				RaisePropertyChanged("List");
			}
		}

		public List<T> Selected
		{
			get => selected;
			set
			{
				if (object.Equals(Selected, value))
				{
					return;
				}

				selected = value;
				RaisePropertyChanged("Selected");
			}
		}

	}
}
