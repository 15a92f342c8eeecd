/*
 * Wraps a sequence of objects as a forward-only IDataReader. The constructor enumerates the
 * sequence into a list once, and Read moves a position through that list. Every ordinal access and
 * typed getter goes through GetName and then the string indexer that a subclass supplies, so a
 * subclass only names the columns and reads one column by name. A value that is not exactly the
 * asked type fails with a cast exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxraNo.Data
{
    /// <summary>
    /// The IDataReader plumbing shared by the reader adapters: the rows are taken when the reader
    /// is made, and every column is answered through Members and this[name].
    /// </summary>
    public abstract class DataReaderAdapterBase : IDataReader
    {
        private readonly IList<object> rows;
        /// <summary>
        /// Starts before the first row, so the first Read moves to row 0. Current only points at a
        /// row after a Read that returned true.
        /// </summary>
        private int position = -1;
        private bool closed;

        protected DataReaderAdapterBase(IEnumerable rows)
        {
            // The source is enumerated here and only here, so a lazy query runs at construction,
            // and later additions to the source do not become rows.
            this.rows = rows.Cast<object>().ToList();
        }

        /// <summary>
        /// The row that the last Read moved to.
        /// </summary>
        protected object Current
        {
            get { return rows[position]; }
        }

        /// <summary>
        /// The column names, in column order.
        /// </summary>
        protected abstract IList<string> Members { get; }

        public abstract object this[string name] { get; }

        /// <summary>
        /// Null becomes DBNull.Value, as a data reader gives it.
        /// </summary>
        protected static object PrepareValue(object value)
        {
            return value ?? DBNull.Value;
        }

        public bool Read()
        {
            // The position stops at rows.Count, so Read keeps returning false after the end
            // instead of running on. With no rows, the position goes from -1 to 0, and 0 < 0 is
            // false.
            if (position < rows.Count) position++;
            return position < rows.Count;
        }

        /// <summary>
        /// The name is resolved first, so column i is whatever Members lists at i for the current
        /// row.
        /// </summary>
        public object this[int i] { get { return this[GetName(i)]; } }
        public int FieldCount { get { return Members.Count; } }
        public string GetName(int i) { return Members[i]; }

        public int GetOrdinal(string name)
        {
            // This is a case-insensitive linear search. When two names differ only in case, the
            // first one wins. An unknown name throws IndexOutOfRangeException.
            for (int i = 0; i < Members.Count; i++)
                if (string.Equals(Members[i], name, StringComparison.OrdinalIgnoreCase))
                    return i;
            throw new IndexOutOfRangeException(name);
        }

        public object GetValue(int i) { return this[i]; }

        public int GetValues(object[] values)
        {
            // Only as many slots are filled as both the array and the row have. For example, a
            // 3-slot array on a 5-column row gets columns 0 to 2, and the method returns 3.
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++)
                values[i] = GetValue(i);
            return count;
        }

        public bool IsDBNull(int i) { return GetValue(i) == DBNull.Value; }
        /// <summary>
        /// The type comes from the current row's value rather than from a declared column type, so
        /// a DBNull value reports DBNull.
        /// </summary>
        public Type GetFieldType(int i) { return GetValue(i).GetType(); }
        public string GetDataTypeName(int i) { return GetFieldType(i).Name; }
        /// <summary>
        /// These are unboxing casts, so the stored value must be exactly that type. For example, an
        /// int column read with GetInt64 throws InvalidCastException.
        /// </summary>
        public bool GetBoolean(int i) { return (bool)GetValue(i); }
        public byte GetByte(int i) { return (byte)GetValue(i); }
        public char GetChar(int i) { return (char)GetValue(i); }
        public DateTime GetDateTime(int i) { return (DateTime)GetValue(i); }
        public decimal GetDecimal(int i) { return (decimal)GetValue(i); }
        public double GetDouble(int i) { return (double)GetValue(i); }
        public float GetFloat(int i) { return (float)GetValue(i); }
        public Guid GetGuid(int i) { return (Guid)GetValue(i); }
        public short GetInt16(int i) { return (short)GetValue(i); }
        public int GetInt32(int i) { return (int)GetValue(i); }
        public long GetInt64(int i) { return (long)GetValue(i); }
        public string GetString(int i) { return (string)GetValue(i); }

        /// <summary>
        /// Streaming reads, nested readers and a schema table are not offered, so whole values have
        /// to be read through GetValue.
        /// </summary>
        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) { throw new NotSupportedException(); }
        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) { throw new NotSupportedException(); }
        public IDataReader GetData(int i) { throw new NotSupportedException(); }
        public DataTable GetSchemaTable() { throw new NotSupportedException(); }
        /// <summary>
        /// The reader has exactly one result set, no nesting, and no affected-record count.
        /// </summary>
        public bool NextResult() { return false; }
        public int Depth { get { return 0; } }
        public int RecordsAffected { get { return -1; } }
        public bool IsClosed { get { return closed; } }
        /// <summary>
        /// Close only sets the flag that IsClosed reports; nothing else here consults it.
        /// </summary>
        public void Close() { closed = true; }
        public void Dispose() { Close(); }
    }
}
