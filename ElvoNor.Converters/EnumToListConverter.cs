/*
 * Filters an array of Branch values for a WPF binding, dropping Branch.Internal unless the
 * assembly in the static Assembly property names Internal in its UsedBranch attribute. Convert
 * builds and returns a new List<Branch>, and ConvertBack throws. Assembly has to be set before any
 * conversion runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;
using ElvoNor.Core.Enums;
using ElvoNor.Core.Helpers;

namespace ElvoNor.Converters
{
    public class EnumToListConverter : IValueConverter
    {
        /// <summary>
        /// Shared by every instance; GetBranch reads this assembly's UsedBranch attribute once per
        /// array item.
        /// </summary>
        public static Assembly Assembly { get; set; }

        #region IValueConverter implementation
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            List<Branch> lstToReturn = new List<Branch>();
            foreach (var item in value as Branch[])
            {
                // Example: if the resolved branch is Stable, {Stable, Internal} becomes {Stable};
                // if it is Internal, both items are kept.
                if (GetBranch(Assembly) == Branch.Internal || item != Branch.Internal)
                {
                    lstToReturn.Add(item);
                }
            }
            return lstToReturn;
        }
        static Branch GetBranch(Assembly assembly)
        {
            var usedBranch = assembly.GetCustomAttribute<UsedBranch>().Value;
            // An attribute value that is not a Branch name falls back to Stable, which keeps
            // Internal hidden.
            if (!Enum.TryParse(usedBranch, out Branch branch))
            {
                return Branch.Stable;
            }
            return branch;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion IValueConverter implementation
    }
}
