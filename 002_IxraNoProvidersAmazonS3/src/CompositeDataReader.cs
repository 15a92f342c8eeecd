/*
 * Presents several data readers as one forward-only reader: rows come from the first reader until
 * it runs out, then from the next, and so on. Every field getter forwards to whichever reader is
 * current. That reader is tracked by an enumerator, advanced once in the constructor and again
 * whenever Read or NextResult finds the current reader exhausted. Close, Dispose, IsClosed and
 * RecordsAffected act over the whole list instead. FieldCount and column names come from the
 * current reader only.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxraNo.Providers.AmazonS3
{
    /// <summary>
    /// This class combines a collection of IDataReaders into a single, potentially heterogeneous result set.
    /// </summary>
    /// <remarks>
    /// While this implementation omits many functional areas, it supports a common case of hybriding
    /// two "sql statements" that return the same number and type of columns.  This enables queries
    /// of the form "select ... from A union all select ... from B".
    /// </remarks>
    internal class CompositeDataReader : IDataReader
    {
        /// <summary>
        /// Set by Dispose(bool) so the readers and enumerator are disposed at most once.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Full list of readers, used by the members that act on every reader at once.
        /// </summary>
        private IList<IDataReader> Readers { get; set; }
        /// <summary>
        /// Points at the reader currently supplying rows; Current becoming null is how Read and
        /// NextResult detect that every reader is used up.
        /// </summary>
        private IEnumerator<IDataReader> Enumerator { get; set; }

        public CompositeDataReader(IEnumerable<IDataReader> readers)
        {
            Readers = readers.ToList();
            Enumerator = readers.GetEnumerator();
            // Positions the enumerator on the first reader so Current is usable before the first
            // Read; with an empty sequence MoveNext returns false and Current is relied on to be
            // null.
            Enumerator.MoveNext();
        }

        /// <summary>
        /// Wraps the two readers in a List, whose enumerator gives null for Current once past the
        /// end, as the null checks in Read and NextResult require.
        /// </summary>
        public CompositeDataReader(IDataReader first, IDataReader second)
            : this(new List<IDataReader> { first, second })
        {
        }

        public void Close()
        {
            // Resolves to the ForEach extension in Extensions, since Readers is typed as IList;
            // every reader is closed, including ones already read through.
            Readers.ForEach(reader => reader.Close());
        }

        public int Depth { get { return Enumerator.Current.Depth; } }

        public DataTable GetSchemaTable()
        {
            throw new NotSupportedException();
        }

        public bool IsClosed
        {
            // Reports closed as soon as any one reader is closed, not only when all are.
            get { return Readers.Any(reader => reader.IsClosed); }
        }

        /// <summary>
        /// Asks the current reader for another result set; if it has none, moves to the next reader
        /// and asks that one, recursing until a reader answers true or the readers run out, which
        /// gives false.
        /// </summary>
        public bool NextResult()
        {
            if (Enumerator.Current == null)
                return false;

            var result = Enumerator.Current.NextResult();

            if (!result)
            {
                Enumerator.MoveNext();
                result = NextResult();
            }

            return result;
        }

        public bool Read()
        {
            if (Enumerator.Current == null)
                return false;

            // When the current reader has no more rows, moving on and recursing also skips readers
            // that are empty; e.g. readers with 2, 0 and 1 rows give three true results and then
            // false.
            var result = Enumerator.Current.Read();

            if (!result)
            {
                Enumerator.MoveNext();
                return Read();
            }

            return result;
        }

        /// <summary>
        /// Sum across all readers, whether or not they have been read yet.
        /// </summary>
        public int RecordsAffected { get { return Readers.Sum(reader => reader.RecordsAffected); } }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Disposes the readers and enumerator only on the first call made through Dispose();
            // the fields below are nulled on every call, so members used afterwards fail on the
            // null enumerator or list.
            if (!disposed && disposing)
            {
                if (Readers != null) Readers.ForEach(reader => reader.Dispose());
                if (Enumerator != null) Enumerator.Dispose();
            }

            Enumerator = null;
            Readers = null;
            disposed = true;
        }

        /// <summary>
        /// FieldCount and every getter below act on the current reader, so once all readers are
        /// exhausted and Current is null they throw.
        /// </summary>
        public int FieldCount { get { return Enumerator.Current.FieldCount; } }
        public bool GetBoolean(int i) { return Enumerator.Current.GetBoolean(i); }
        public byte GetByte(int i) { return Enumerator.Current.GetByte(i); }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            return Enumerator.Current.GetBytes(i, fieldOffset, buffer, bufferoffset, length);
        }

        public char GetChar(int i) { return Enumerator.Current.GetChar(i); }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            return Enumerator.Current.GetChars(i, fieldoffset, buffer, bufferoffset, length);
        }

        public IDataReader GetData(int i) { return Enumerator.Current.GetData(i); }
        public string GetDataTypeName(int i) { return Enumerator.Current.GetDataTypeName(i); }
        public DateTime GetDateTime(int i) { return Enumerator.Current.GetDateTime(i); }
        public decimal GetDecimal(int i) { return Enumerator.Current.GetDecimal(i); }
        public double GetDouble(int i) { return Enumerator.Current.GetDouble(i); }
        public Type GetFieldType(int i) { return Enumerator.Current.GetFieldType(i); }
        public float GetFloat(int i) { return Enumerator.Current.GetFloat(i); }
        public Guid GetGuid(int i) { return Enumerator.Current.GetGuid(i); }
        public short GetInt16(int i) { return Enumerator.Current.GetInt16(i); }
        public int GetInt32(int i) { return Enumerator.Current.GetInt32(i); }
        public long GetInt64(int i) { return Enumerator.Current.GetInt64(i); }
        public string GetName(int i) { return Enumerator.Current.GetName(i); }
        public int GetOrdinal(string name) { return Enumerator.Current.GetOrdinal(name); }
        public string GetString(int i) { return Enumerator.Current.GetString(i); }
        public object GetValue(int i) { return Enumerator.Current.GetValue(i); }
        public int GetValues(object[] values) { return Enumerator.Current.GetValues(values); }
        public bool IsDBNull(int i) { return Enumerator.Current.IsDBNull(i); }
        public object this[string name] { get { return Enumerator.Current[name]; } }
        public object this[int i] { get { return Enumerator.Current[i]; } }
    }
}
