/*
 * Helpers shared by the tests. They find built files in the test base directory, make a unique
 * temporary folder per test, and start programs with all three streams redirected, failing the
 * test on a nonzero exit code. RunBuilt starts a built program under mono through Run, and Compile
 * builds generated source with the C# CodeDOM compiler and returns the loaded assembly.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CSharp;
using Xunit;

namespace IxraNo.Tests
{
    /// <summary>
    /// Starts the built programs as their users do, and compiles what the generator writes.
    /// </summary>
    internal static class Programs
    {
        public static string Built(string fileName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
        }

        public static string NewFolder()
        {
            // The "N" format gives 32 hex digits and no hyphens, so each test gets its own empty
            // folder.
            string folder = Path.Combine(Path.GetTempPath(), "ixrano-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string Run(string fileName, string arguments, string workingDirectory, string input = "")
        {
            var startInfo = new ProcessStartInfo(fileName, arguments)
                {
                    WorkingDirectory = workingDirectory,
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                };
            using (Process process = Process.Start(startInfo))
            {
                process.StandardInput.Write(input);
                // Closing standard input after the input text means a program that reads further
                // sees end of stream and doesn't hang.
                process.StandardInput.Close();
                // Standard error is drained at the same time as standard output, so neither pipe
                // can fill and block the child process.
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // error.Result waits for standard error to end; both streams go into the failure
                // message.
                Assert.True(process.ExitCode == 0, output + error.Result);
                return output;
            }
        }

        public static string RunBuilt(string program, string arguments, string workingDirectory, string input = "")
        {
            // The program path is quoted so that a base directory with spaces stays one argument.
            return Run("mono", "\"" + Built(program) + "\" " + arguments, workingDirectory, input);
        }

        public static Assembly Compile(string sourceFile, params string[] references)
        {
            // The output assembly is named after its folder, so a source in /tmp/ixrano-tests-ab12
            // compiles to ixrano-tests-ab12.dll there, one name per test.
            var parameters = new CompilerParameters(new[] { "System.dll", "System.Core.dll", "System.Data.dll", Built("IDataReaderAdapterGenerator.exe") }) { OutputAssembly = Path.Combine(Path.GetDirectoryName(sourceFile), Path.GetFileName(Path.GetDirectoryName(sourceFile)) + ".dll") };
            parameters.ReferencedAssemblies.AddRange(references);
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromFile(parameters, sourceFile);
            // Each line of compiler output goes into the failure message.
            Assert.False(results.Errors.HasErrors, string.Join(Environment.NewLine, results.Output.Cast<string>()));
            return results.CompiledAssembly;
        }
    }
}
