/*
 * Extension methods that turn single objects or sequences into data readers and chain readers,
 * each Union giving a CompositeDataReader that yields the left reader's rows before the right's.
 */
using System.Collections.Generic;
using System.Data;
using IxraNo.Data;

namespace IxraNo.Providers.AmazonS3
{
    internal static class CompositeIDataReaderExtensions
    {
        public static IDataReader Union(this IDataReader firstReader, IDataReader reader)
        {
            return new CompositeDataReader(firstReader, reader);
        }

        /// <summary>
        /// The sequence is wrapped in a ReflectedDataReaderAdapter before being appended.
        /// </summary>
        public static IDataReader Union<T>(this IDataReader reader, IEnumerable<T> elements)
        {
            return reader.Union(new ReflectedDataReaderAdapter(elements));
        }

        /// <summary>
        /// A single object becomes a one-element sequence, so its row follows the reader's rows.
        /// </summary>
        public static IDataReader Union(this IDataReader reader, object element)
        {
            return reader.Union(element.ToEnumerable());
        }

        public static IDataReader ToReader<T>(this IEnumerable<T> elements)
        {
            return new ReflectedDataReaderAdapter(elements);
        }

        public static IDataReader ToReader(this object element)
        {
            return element.ToEnumerable().ToReader();
        }
    }
}
