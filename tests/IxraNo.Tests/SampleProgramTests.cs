/*
 * Builds SampleModel.db with sqlite3 from the built schema and a few rows, then runs
 * IxraNoData.exe in that folder with a single newline as its input. The test compares the whole
 * output against the expected text.
 */
using System.IO;
using Xunit;

namespace IxraNo.Tests
{
    public class SampleProgramTests
    {
        [Fact]
        public void PrintsTheSamplesOfTheDatabaseLeavingOutThoseOfParentTwo()
        {
            string folder = Programs.NewFolder();
            File.WriteAllText(Path.Combine(folder, "rows.sql"),
                "INSERT INTO Parent VALUES (1, 'one'), (2, 'two');" +
                "INSERT INTO Sample VALUES (10, 'kept', 'some data', 1), (11, 'no data', NULL, 1), (12, 'left out', 'x', 2);");
            // The schema script is read before rows.sql, so the tables exist before the inserts
            // run.
            Programs.Run("sqlite3", "SampleModel.db \".read '" + Programs.Built("SampleModel.sql") + "'\" \".read rows.sql\"", folder);

            string output = Programs.RunBuilt("IxraNoData.exe", string.Empty, folder, "\n");

            // Sample 12 belongs to parent 2 and is missing from the output, and its NULL Data
            // prints as nothing after "Data: ".
            Assert.Equal(
                "SampleId: 10\nName: kept\nData: some data\nParentId: 1\n---------------------\n" +
                "SampleId: 11\nName: no data\nData: \nParentId: 1\n---------------------\n" +
                "Done!\n",
                output);
        }
    }
}
