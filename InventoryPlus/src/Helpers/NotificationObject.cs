/*
 * Raises INotifyPropertyChanged notifications for derived classes, taking the property as a lambda
 * such as () => Name so the name is read from the expression instead of a string.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace InventoryPlus.Helpers
{
    public class NotificationObject: INotifyPropertyChanged
    {
        protected void RaisePropertyChanged<T>(Expression<Func<T>> action)
        {
            var propertyName = GetPropertyName(action);
            RaisePropertyChanged(propertyName);
        }
        private static string GetPropertyName<T>(Expression<Func<T>> action)
        {
            // Throws InvalidCastException when the lambda body is not a plain member access, such
            // as a method call.
            var expression = (MemberExpression)action.Body;
            var propertyName = expression.Member.Name;
            return propertyName;
        }

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
