using System.Collections.Generic;

namespace IxraNo.Data
{
    /// <summary>
    /// The base of the generated readers: each entity is a row, and the generated class names the
    /// columns (Members) and reads them from Adaptee (this[name]).
    /// </summary>
    public abstract class TypedDataReaderAdapterBase<T> : DataReaderAdapterBase
    {
        protected TypedDataReaderAdapterBase(IEnumerable<T> entities)
            : base(entities)
        {
        }

        /// <summary>
        /// The entity of the current row.
        /// </summary>
        protected T Adaptee
        {
            get { return (T)Current; }
        }
    }
}
