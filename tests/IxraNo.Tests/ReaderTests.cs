/*
 * Reads entity lists through two readers: the generated ParentDataReader, and
 * ReflectedDataReaderAdapter, which takes each element's columns from that element's own type.
 */
using System;
using System.Collections.Generic;
using IxraNo.Data;
using IxraNo.Data.DataReaders;
using Xunit;

namespace IxraNo.Tests
{
    public class ReaderTests
    {
        [Fact]
        public void GeneratedReaderReadsTheEntitiesTakenWhenItWasMade()
        {
            var parents = new List<Parent> { Parent.CreateParent(1), Parent.CreateParent(2) };
            parents[0].ParentData = "first";
            var reader = new ParentDataReader(parents);
            // Clearing the list after construction leaves both rows readable, so the reader keeps
            // the entities it was given.
            parents.Clear();

            Assert.Equal(2, reader.FieldCount);
            // Lookup ignores case, and an unknown name throws IndexOutOfRangeException instead of
            // returning -1.
            Assert.Equal(1, reader.GetOrdinal("parentdata"));
            Assert.Throws<IndexOutOfRangeException>(() => reader.GetOrdinal("Missing"));
            Assert.True(reader.Read());
            var values = new object[2];
            // GetValues fills the array and returns the number of columns, here 2.
            Assert.Equal(2, reader.GetValues(values));
            Assert.Equal(new object[] { 1, "first" }, values);
            Assert.Equal("first", reader.GetString(1));
            Assert.True(reader.Read());
            Assert.Equal(2, reader.GetInt32(0));
            // The second parent's ParentData was never set, so it reads as null.
            Assert.True(reader.IsDBNull(1));
            Assert.False(reader.Read());
        }

        [Fact]
        public void ReflectedReaderTakesTheColumnsOfEachElementsOwnType()
        {
            // A Person followed by an anonymous object, so the two rows have different types.
            var reader = new ReflectedDataReaderAdapter(new object[] { new Person { Name = "Ann", Age = 41 }, new { Key = "k" } });

            Assert.True(reader.Read());
            Assert.Equal(new[] { "Name", "Age", "Nickname" }, new[] { reader.GetName(0), reader.GetName(1), reader.GetName(2) });
            Assert.Equal(41, reader.GetValue(reader.GetOrdinal("age")));
            Assert.True(reader.IsDBNull(2));
            Assert.True(reader.Read());
            // The column set changes from row to row: only the anonymous object's Key is left.
            Assert.Equal(1, reader.FieldCount);
            Assert.Equal("k", reader["Key"]);
            Assert.False(reader.Read());
        }
    }
}
