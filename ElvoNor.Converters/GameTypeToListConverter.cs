/*
 * Turns an enum value into display text for a one-way binding. It uses the value's Description
 * attribute text when that text is non-empty, and the value's name otherwise. A null value gives
 * null, and ConvertBack throws.
 */
using System;
using System.Windows.Data;
using ElvoNor.Core.Enums;

namespace ElvoNor.Converters
{
    public class GameTypeToListConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value casts to a null Enum, which the next check returns as null.
            var theEnum = (Enum)value;
            if (theEnum == null)
                return null;
            string description = GetEnumDescription(theEnum);
            // An empty description also falls back to the name, so a member marked
            // [Description("")] still shows something.
            if (!string.IsNullOrEmpty(description))
                return description;
            return theEnum.ToString();
        }
        static string GetEnumDescription(Enum enumObj)
        {
            if (enumObj == null)
                return string.Empty;
            var fieldInfo = enumObj.GetType().GetField(enumObj.ToString());
            // Only the first custom attribute on the enum field is read, and a field with no
            // attributes returns its name.
            object[] attribArray = fieldInfo.GetCustomAttributes(false);
            if (attribArray.Length == 0)
                return enumObj.ToString();
            var attrib = attribArray[0] as System.ComponentModel.DescriptionAttribute;
            return attrib.Description;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
