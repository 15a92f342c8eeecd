/*
 * Turns arbitrary objects into reader rows by reflection. On each access it lists the current
 * row's public, readable, non-indexer instance properties and reads the one asked for, so rows of
 * different runtime types can have different columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace IxraNo.Data
{
    /// <summary>
    /// Exposes any objects as rows; the columns are the public readable properties of the current
    /// element's own runtime type.
    /// </summary>
    public class ReflectedDataReaderAdapter : DataReaderAdapterBase
    {
        public ReflectedDataReaderAdapter(IEnumerable elements)
            : base(elements)
        {
        }

        private IList<PropertyInfo> Properties
        {
            get
            {
                // This is rebuilt on every call from the current row's runtime type. As a result,
                // FieldCount and GetName also need a current row, that is, a Read that returned
                // true.
                return Current.GetType()
                    .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(property => property.CanRead && !property.GetIndexParameters().Any())
                    .ToList();
            }
        }

        protected override IList<string> Members
        {
            get { return Properties.Select(property => property.Name).ToList(); }
        }

        public override object this[string name]
        {
            get
            {
                PropertyInfo property = Properties.FirstOrDefault(candidate => string.Equals(candidate.Name, name, StringComparison.OrdinalIgnoreCase));
                // A name that the row's type lacks gives KeyNotFoundException here, whereas
                // GetOrdinal gives IndexOutOfRangeException.
                if (property == null) throw new KeyNotFoundException(name);
                return PrepareValue(property.GetValue(Current, null));
            }
        }
    }
}
