/*
 * Stores property values in a string-keyed dictionary and raises PropertyChanged whenever a value
 * is set, so derived classes can back their properties with it. Getters look up the calling
 * member's name and return the type's default when no entry exists. Setters write the entry and
 * then notify. A static SelectionChanged event lets any code broadcast a selected item, wrapped in
 * SelectedEventArg, with the item's Type as the sender.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace TallaRio
{
	public class PropertyCollection : Dictionary<string, object>, INotifyPropertyChanged
	{
		public PropertyCollection()
		{
		}
		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void NotifyPropertyChanged(String info) 
		{
			PropertyChanged?.Invoke(this,new PropertyChangedEventArgs(info));
		}
		protected virtual void OnIdle(object sender,EventArgs e) { }
        public static event EventHandler<PropertyEventArgs> SelectionChanged;

        public static void FireSelectionChanged<T>(T value)
        {
            var e = new SelectedEventArg<T>(value);
            // The sender is the Type object for T, not an instance, so handlers can filter
            // selections by type.
            SelectionChanged?.Invoke(typeof(T), e);
        }

        protected bool IgnorePropertyChange { get; set; }  
		protected bool HasPropertyChanged { get; set; }
		protected static bool PreventPropertyChange { get; set; }
		protected int GetInt([CallerMemberName] string property = null)
		{
			return GetValue<int>(property);
		}
		protected string Getstring([CallerMemberName] string property = null)
		{
			return GetValue<string>(property);
		}
		/// <summary>
		/// A missing key yields default(T), e.g. 0 for int. An entry stored as another type, such
		/// as a long read as int, throws InvalidCastException on the unboxing cast.
		/// </summary>
		protected T GetValue<T>([CallerMemberName] string property = null)
		{
			if (!ContainsKey(property))
			{
				return default(T);
			}
			return (T)this[property];
		}
		protected void SetValue<T>(string property,T value)
		{
			if (!ContainsKey(property))
			{
				Add(property, value);
			}
			this[property] = value;
			// Notification is raised on every call, even when the new value equals the old one.
			NotifyPropertyChanged(property);
		}
		/// <summary>
		/// CallerMemberName fills the key from the calling property's name, so a setter passes only
		/// the value.
		/// </summary>
		protected void SetValue(object value, [CallerMemberName] string property = null)
		{
			SetValue<object>(property, value);
		}

        /// <summary>
        /// Perform an action when a value changes
        /// </summary>
        protected void SetValue<T>(Action<T> action, string property, T value)
        {
            SetValue(property, value);
            action?.Invoke(value);
        }

        /// <summary>
        /// This is the to prevent Dictionary (more expensive) access
        /// </summary>
        protected void SetValue<T>(ref T refValue, string property, T value)
		{
            // Only the caller's field is written, so GetValue for the same key still returns
            // default or an older dictionary value.
            refValue = value;
			NotifyPropertyChanged(property);
		}
		protected T ParseEnum<T>(string value)
		{
			// Matching ignores case. A name not defined in T throws ArgumentException.
			return (T)Enum.Parse(typeof(T), value, true);
        }
	}
    public class SelectedEventArg<T> : PropertyEventArgs
    {
        public SelectedEventArg(T value) : base(value) { }
        /// <summary>
        /// Casts the base Value back to the T given to the constructor.
        /// </summary>
        public T Item => (T) Value;
    }

}
