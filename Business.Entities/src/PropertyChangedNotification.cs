/*
 * Keeps every notifying property's value in one per-instance dictionary keyed by property name.
 * SetValue stores the value and then raises PropertyChanged with that name, and GetValue returns
 * what was stored. The indexer and Error run the DataAnnotations attributes found by reflection,
 * for one named property or for all of them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;

namespace Business.Entities
{
    /// <summary>
    /// Base of the entities: values are kept by property name, setting one raises PropertyChanged,
    /// and the DataAnnotations attributes of a property are checked for WPF bindings through
    /// IDataErrorInfo.
    /// </summary>
    public abstract class PropertyChangedNotification : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// A name missing here means the property was never set, which is why an unset decimal
        /// reads 0 and an unset string reads null.
        /// </summary>
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The lambda is only read for its member name and never invoked, so a getter can name its
        /// own property without recursing.
        /// </summary>
        protected T GetValue<T>(Expression<Func<T>> propertySelector)
        {
            object value;
            return _values.TryGetValue(GetPropertyName(propertySelector), out value) ? (T)value : default(T);
        }

        protected void SetValue<T>(Expression<Func<T>> propertySelector, T value)
        {
            string propertyName = GetPropertyName(propertySelector);
            // The value is stored before the event fires, so handlers see the new value, and the
            // event fires even when the value is unchanged.
            _values[propertyName] = value;
            OnPropertyChanged(propertyName);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The first error of the named property's DataAnnotations attributes, or an empty string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                var property = GetType().GetProperty(columnName);
                if (property == null || !property.CanRead) return string.Empty;
                var results = new List<ValidationResult>();
                var context = new ValidationContext(this) { MemberName = columnName };
                Validator.TryValidateProperty(property.GetValue(this), context, results);
                return results.Count == 0 ? string.Empty : results[0].ErrorMessage;
            }
        }

        public string Error
        {
            get
            {
                var results = new List<ValidationResult>();
                Validator.TryValidateObject(this, new ValidationContext(this), results, true);
                return string.Join(Environment.NewLine, results.Select(r => r.ErrorMessage));
            }
        }

        private static string GetPropertyName<T>(Expression<Func<T>> propertySelector)
        {
            // Only a plain member access works here, and any other lambda body fails this cast.
            return ((MemberExpression)propertySelector.Body).Member.Name;
        }
    }
}
