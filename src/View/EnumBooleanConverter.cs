using System;
using System.Windows.Data;

namespace CCCT.View
{
    /// <summary>
    /// The converter parameter is an enum member name; the result is true when the bound value is
    /// that member.
    /// </summary>
    [ValueConversion(typeof(Enum), typeof(bool))]
    public class EnumBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string parameterString = parameter as string;
            if (parameterString == null)
                return System.Windows.DependencyProperty.UnsetValue;

            // A value that is no defined member of its enum gives no binding result.
            if (Enum.IsDefined(value.GetType(), value) == false)
                return System.Windows.DependencyProperty.UnsetValue;

            // Enum.Parse is case-sensitive and throws if the parameter names no member of the
            // value's type.
            object parameterValue = Enum.Parse(value.GetType(), parameterString);

            return parameterValue.Equals(value);       
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string parameterString = parameter as string;
            if (parameterString == null)
                return System.Windows.DependencyProperty.UnsetValue;
            // The parameter is parsed against the binding's target enum type. An unchecked button
            // writes nothing back, so it does not undo the choice of another button in its group.
            return true.Equals(value) ? Enum.Parse(targetType, parameterString) : Binding.DoNothing;
        }
    }
}
