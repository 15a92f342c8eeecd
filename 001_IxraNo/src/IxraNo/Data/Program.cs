/*
 * Command-line entry point that chooses entities from one of two sources. With /assembly it adapts
 * that assembly's types, filtered by the /entities regex. Otherwise it treats /entities as an EDMX
 * file and loads it through EdmAdapter. The entities go through DataReaderCodeGenerator, and the
 * resulting compile unit is written to the /output file as C# or Visual Basic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.CodeDom;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using Microsoft.VisualBasic;
using YACLAP;
using System.IO;


namespace IxraNo.Data
{
    class Program
    {
        private static void Main(string[] args)
        {
            Console.WriteLine("IDataReader Adapter Generator (ixrano.org)");
            Console.WriteLine("Copyright (C) 2008 IxraNo; all rights reserved.");
            Console.WriteLine();

            IEnumerable<IEntity> entities; 

            ArgParser parser = new ArgParser(args);
            // Requires /output plus at least one of /assembly or /entities; otherwise usage is
            // shown and nothing is generated.
            if ((!parser.Exists("assembly") && !parser.Exists("entities")) || !parser.Exists("output")) 
            {
                DisplayUsage();
                return;
            }

            if (parser.Exists("assembly"))
            {
                Assembly assembly = Assembly.LoadFrom(parser["assembly"].Value);

                // When /assembly is given, /entities doubles as the type-name filter. IsMatch is
                // unanchored, so "Order" also selects "OrderLine", and the default ".*" selects
                // every type.
                string typeRegEx = parser.Exists("entities") ? parser["entities"].Value : ".*";
                var types = from type in assembly.GetTypes()
                            where Regex.IsMatch(type.Name, typeRegEx)
                            select type;

                entities = types.Select(type => new TypeAdapter(type));
                Console.WriteLine("Using assembly: " + assembly.GetName().Name);
            }
            else
            {
                Console.WriteLine("Using entity schema: " + parser["entities"].Value);
                // The EDMX path is used only when /assembly is absent.
                entities = EdmAdapter.LoadEntities(parser["entities"].Value);
            }

            // The compile unit is fully built here, before the messages below are printed.
            CodeCompileUnit compileUnit = DataReaderCodeGenerator.GenerateDataReaders(entities);

            // Enumerates the lazy query again, rerunning GetTypes or recreating adapters; the
            // output only lists names.
            foreach (var entry in entities)
                Console.WriteLine("Generating IDataReader for: " + entry.Name);
            if(!entities.Any())
                Console.WriteLine("Warning: No entities found to generate.");

            // Absent /language gives C#; any value other than C# (case-insensitive), such as "vb"
            // or "java", gives Visual Basic.
            var provider = parser.Exists("language") && !parser["language"].Value.Equals("C#", StringComparison.OrdinalIgnoreCase) ? new VBCodeProvider() : (CodeDomProvider)new CSharpCodeProvider();
            // StreamWriter creates or overwrites the output file.
            using (var writer = new StreamWriter(parser["output"].Value))
                provider.GenerateCodeFromCompileUnit(compileUnit, writer, null);

            Console.WriteLine("Done.");
        }

        static void DisplayUsage()
        {
            Console.WriteLine("Usage: IDataReaderAdapterGenerator /assembly:[source assembly filename] /output:[output class filename] [/entities:[entity regex] [/language:vb|c#]");
            Console.WriteLine("       IDataReaderAdapterGenerator /entities:[.NET Entity Framework EDMX file] /output:[output class filename] [/entities:[entity regex] [/language:vb|c#]");
            Console.WriteLine("");
            Console.WriteLine("One of:");
            Console.WriteLine("Assembly: Filename of source assembly from which to load target entities");
            Console.WriteLine("Entities: Filename of source .NET Entities Framework EDMX file");
            Console.WriteLine("");
            Console.WriteLine("Output: Output file for generated class(es)");
            Console.WriteLine("Types: A regular expression of entities used to generate classes (default \".*\" (Examples: \"IxraNo.*\")");
            Console.WriteLine("Language: The language used for generated classes.  Must be one of { C#, VB}");
            Console.WriteLine("");
            Console.WriteLine("Example: IDataReaderAdapterGenerator /assembly:IxraNo.IDataReaderAdapterGenerator.dll /output:IxraNo.DataReaders.cs /entities:SampleEntity /language:c#");
            Console.WriteLine("Example: IDataReaderAdapterGenerator /entities:Entities.EDMX /output:IxraNo.DataReaders.cs /entities:SampleEntity /language:c#");
        }
    }
}
