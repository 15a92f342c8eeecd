/*
 * Builds a reader over Sample entities from the SampleModel context, prints each row's four
 * columns to the console, then waits for a key.
 */
namespace IxraNo.Data
{
    using System;
    using System.Data;
    using System.Linq;

    using IxraNo.Data.DataReaders;

    internal class Program
    {
        private static void Main()
        {
            var dataReader = GetSampleReader();

            while (dataReader.Read())
            {
                Console.WriteLine("SampleId: " + dataReader["SampleId"]);
                Console.WriteLine("Name: " + dataReader["Name"]);
                Console.WriteLine("Data: " + dataReader["Data"]);
                Console.WriteLine("ParentId: " + dataReader["ParentId"]);
                Console.WriteLine("---------------------");
            }

            Console.WriteLine("Done!");
            // Keeps the console open until a key is pressed.
            Console.ReadKey();
        }

        private static IDataReader GetSampleReader()
        {
            using (var sampleModel = new SampleModel())
            {
                // Include loads each Sample's Parent so the reader's ParentId column can read it;
                // samples whose parent id is 2 are excluded.
                return
                    new SampleDataReader(
                        sampleModel.Sample.Include("Parent").Where(sample => sample.Parent.ParentId != 2));
            }
        }
    }
}
