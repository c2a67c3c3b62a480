/*
 * Base view model that raises INotifyPropertyChanged notifications, either from SetProperty when a
 * backing field actually changes or by name from a property-access lambda, and exposes a fixed
 * Russian culture for formatting.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Globalization;

namespace App2.ViewModels
{
	public class BaseModel : INotifyPropertyChanged
	{
		protected bool SetProperty<T>(ref T backingStore, T value,
			[CallerMemberName] string propertyName = "",
			Action onChanged = null)
		{
			// Equal values leave the field untouched and raise nothing; when the value does
			// change, onChanged runs before subscribers are notified.
			if (EqualityComparer<T>.Default.Equals(backingStore, value))
			{
				return false;
			}

			backingStore = value;

			if (onChanged != null)
			{ 
				onChanged();
			}

			OnPropertyChanged(propertyName);

			return true;
		}


		public event PropertyChangedEventHandler PropertyChanged;


		public void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged == null)
				 return;

			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		protected void OnPropertyChanged<T>(Expression<Func<T>> action)
		{
			var propName = GetPropertyName(action);
			OnPropertyChanged(propName);
		}

		private static string GetPropertyName<T>(Expression<Func<T>> action)
		{
			// Only a bare member access such as () => Name works here, giving "Name"; any other
			// lambda body fails this cast.
			var expression = (MemberExpression)action.Body;
			string propName = expression.Member.Name;
			return propName;
		}


		public CultureInfo Provider { get { return _provider; } }
		protected CultureInfo _provider = new CultureInfo("ru-RU", false);

	}
}
