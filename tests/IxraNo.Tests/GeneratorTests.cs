/*
 * Tests that run the built generator under mono in a fresh temporary folder and read the
 * Readers.out file it writes. Some tests then compile that output with Programs.Compile, make the
 * reader type by reflection and read rows through IDataReader. Every run goes through Programs,
 * which fails the test on a nonzero exit code. Together the tests cover the usage text, assembly
 * mode with an entity pattern, Visual Basic output, edmx mode with a foreign key column and
 * argument files.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using IxraNo.Data;
using Xunit;

namespace IxraNo
{
    /// <summary>
    /// An entity for the generator's assembly mode; its name resolves from the generated namespace.
    /// </summary>
    public class Person
    {
        public string Name { get; set; }
        public int Age { get; set; }
        public string Nickname { get; set; }
        /// <summary>
        /// Unlike Name, Age and Nickname, Count is static and Password has no getter; ReaderTests
        /// checks only those three as the reflected reader's columns.
        /// </summary>
        public static int Count { get; set; }
        public string Password { set { } }
    }
}

namespace IxraNo.Tests
{
    public class GeneratorTests
    {
        /// <summary>
        /// Looked up in the test base directory by Programs.Built, like every other built file.
        /// </summary>
        private const string Generator = "IDataReaderAdapterGenerator.exe";

        private static string Generate(string folder, string arguments)
        {
            // The generator's console output is dropped, and the file name is fixed here, so
            // callers must pass /output:Readers.out.
            Programs.RunBuilt(Generator, arguments, folder);
            return File.ReadAllText(Path.Combine(folder, "Readers.out"));
        }

        [Fact]
        public void UsageIsPrintedAndNothingWrittenWithoutOutputOrSource()
        {
            string folder = Programs.NewFolder();

            // The usage text counts as a normal run: RunBuilt would fail the test on a nonzero
            // exit code, so it must exit with 0.
            Assert.Contains("Usage:", Programs.RunBuilt(Generator, "/assembly:" + Programs.Built("IxraNo.Tests.dll"), folder));
            Assert.Contains("Usage:", Programs.RunBuilt(Generator, "/output:Readers.out", folder));
            // Neither call may leave a file behind, so the generator writes nothing unless it has
            // both an output and a source.
            Assert.Empty(Directory.GetFileSystemEntries(folder));
        }

        [Fact]
        public void AssemblyModeWritesReadersThatCompileAndReadRows()
        {
            string folder = Programs.NewFolder();
            string testAssembly = Programs.Built("IxraNo.Tests.dll");
            // The escaped quotes make " /output:Readers.out", with its leading space, one
            // argument, so the switch must still be recognised. The anchored pattern limits the
            // entities to Person.
            Generate(folder, "/assembly:" + testAssembly + " /entities:^Person$ \" /output:Readers.out\"");
            File.Move(Path.Combine(folder, "Readers.out"), Path.Combine(folder, "Readers.cs"));

            // The test assembly is referenced so that Person in the generated code resolves.
            Type readerType = Programs.Compile(Path.Combine(folder, "Readers.cs"), testAssembly).GetType("IxraNo.Data.DataReaders.PersonDataReader");
            var people = new List<Person> { new Person { Name = "Ann", Age = 41 } };
            using (var reader = (IDataReader)Activator.CreateInstance(readerType, people))
            {
                Assert.True(reader.Read());
                // "name" finds the Name column, so column lookup by name ignores case.
                Assert.Equal("Ann", reader["name"]);
                Assert.Equal(41, reader.GetInt32(reader.GetOrdinal("Age")));
                // Nickname was never set; a null string reads as DBNull.
                Assert.True(reader.IsDBNull(reader.GetOrdinal("Nickname")));
                Assert.False(reader.Read());
            }
        }

        [Fact]
        public void AnyOtherLanguageWritesVisualBasic()
        {
            string code = Generate(Programs.NewFolder(), "/assembly:" + Programs.Built("IxraNo.Tests.dll") + " /entities:^Person$ /output:Readers.out /language:vb");

            // /language:vb gives Visual Basic generic syntax, and the last check makes sure no C#
            // angle brackets are left.
            Assert.Contains("Inherits IxraNo.Data.TypedDataReaderAdapterBase(Of Person)", code);
            Assert.Contains("ByVal entities As System.Collections.Generic.IEnumerable(Of Person)", code);
            Assert.DoesNotContain("<Person>", code);
        }

        [Fact]
        public void EdmxModeWritesTheSampleReadersWithTheirForeignKey()
        {
            string folder = Programs.NewFolder();
            // The edmx path is given relative to the working folder, so the model is copied there.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleModel.edmx"), Path.Combine(folder, "SampleModel.edmx"));
            Generate(folder, "/entities:SampleModel.edmx /output:Readers.out");
            File.Move(Path.Combine(folder, "Readers.out"), Path.Combine(folder, "Readers.cs"));

            // The generated readers use the entity classes, so their assembly and EntityFramework
            // are referenced.
            var readers = Programs.Compile(Path.Combine(folder, "Readers.cs"), Programs.Built("IxraNoData.exe"), Programs.Built("EntityFramework.dll"));
            // Relationships are tracked by a context: the model is loaded, no database is opened.
            using (var model = new SampleModel("metadata=res://*/SampleModel.csdl|res://*/SampleModel.ssdl|res://*/SampleModel.msl;provider=System.Data.SqlClient;provider connection string=''"))
            {
                var withParent = Sample.CreateSample(1, "first");
                var orphan = Sample.CreateSample(2, "orphan");
                // Both samples join the context before Parent is set, so the relationship can give
                // withParent its ParentId of 7.
                model.AddToSample(withParent);
                model.AddToSample(orphan);
                withParent.Parent = Parent.CreateParent(7);
                // The cast to object makes the array one constructor argument; otherwise the array
                // would be taken as the whole argument list.
                using (var reader = (IDataReader)Activator.CreateInstance(readers.GetType("IxraNo.Data.DataReaders.SampleDataReader"), (object)new[] { withParent, orphan }))
                {
                    // The foreign key comes last, after the entity's own properties.
                    Assert.Equal(new[] { "SampleId", "Name", "Data", "ParentId" }, new[] { reader.GetName(0), reader.GetName(1), reader.GetName(2), reader.GetName(3) });
                    Assert.True(reader.Read());
                    Assert.Equal(7, reader["ParentId"]);
                    Assert.True(reader.Read());
                    // The orphan has no parent, so its foreign key reads as DBNull.
                    Assert.Equal(DBNull.Value, reader["ParentId"]);
                }
            }
            using (var reader = (IDataReader)Activator.CreateInstance(readers.GetType("IxraNo.Data.DataReaders.ParentDataReader"), (object)new[] { Parent.CreateParent(7) }))
                Assert.Equal(new[] { "ParentId", "ParentData" }, new[] { reader.GetName(0), reader.GetName(1) });

            // Renames the property to contain a non-ASCII letter.
            File.WriteAllText(Path.Combine(folder, "Names.edmx"), File.ReadAllText(Path.Combine(folder, "SampleModel.edmx")).Replace("ParentData", "ParentDat\u00e4"));
            // env runs the generator under the C locale; RunBuilt can't set an environment
            // variable.
            Programs.Run("env", "LC_ALL=C mono \"" + Programs.Built(Generator) + "\" /entities:Names.edmx /output:Names.cs", folder);
            // The non-ASCII identifier must come through unchanged in the written code.
            Assert.Contains("Adaptee.ParentDat\u00e4", File.ReadAllText(Path.Combine(folder, "Names.cs")));
        }

        [Fact]
        public void ArgumentFileSwitchesAreOverriddenByLaterOnes()
        {
            string folder = Programs.NewFolder();
            // Switches in the argument file are on separate CRLF-ended lines.
            File.WriteAllText(Path.Combine(folder, "switches.txt"), "/assembly:" + Programs.Built("IxraNo.Tests.dll") + "\r\n/entities:^Person$\r\n/output:First.out\r\n");

            Programs.RunBuilt(Generator, "@switches.txt /output:Readers.out", folder);

            // The later /output replaces the one from the file, so First.out is never written.
            Assert.False(File.Exists(Path.Combine(folder, "First.out")));
            Assert.Contains("class PersonDataReader", File.ReadAllText(Path.Combine(folder, "Readers.out")));
        }
    }
}
