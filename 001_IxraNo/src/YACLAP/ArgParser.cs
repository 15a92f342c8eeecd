using System;
using System.IO;
using System.Collections;

namespace YACLAP
{
	/// <summary>
	/// ArgParser is a command line parsing class.  The standard entry point and 
	/// mechanism.
	/// </summary>
	internal class ArgParser : IDisposable
	{
		/// <summary>
		/// Identifies the file 
		/// </summary>
		private const string FILE_SPECIFIER  = "@";

		#region Constructors
		/// <summary>
		/// Instantiates an instance of the YACLAP.ArgParser class using '/' as the 
		/// argument delimiter and ':' as the value delimiter.
		/// </summary>
		/// <param name="args">Arguments to be parsed, usually from command line.</param>
		public ArgParser(string[] args) : this(args, '/',':')
		{
		}//ctor()

		/// <summary>
		/// Instantiates an instance of the YACLAP.ArgParser class using the provided
		/// argument delimiter and value delimiter.
		/// </summary>
		/// <param name="args">Arguments to be parsed, usually from command line.</param>
		/// <param name="argDelimiter">Character (e.g. '/' or '-') that precedes each variable.</param>
		/// <param name="valueDelimiter">Character (e.g. ':' or '=') that follows each variable.</param>
		public ArgParser(string[] args, char argDelimiter, char valueDelimiter)
		{
			//if there are command-line args, process them
			if (args.Length > 0)
			{			
				//define an ArrayList to hold the arguments
                ArrayList arguments = new ArrayList();
				
				//Test to see if any passed in paramers are a file parameter.  If they are, read the argument file
				//iteratively retrieving parameters        
				foreach (string arg in args)
				{			
					// Each argument is handled in command-line order, so a switch given later, or
					// read later from an argfile, overrides an earlier one.
					string currArg = arg;
					if (currArg.IndexOf(FILE_SPECIFIER) == 0) // if the first character is a '@', we've encountered an argfile pointer
					{
						// A missing argfile is skipped silently. Switches inside the file are
						// read, but '@' lines in it are not followed.
						currArg = currArg.Substring(1);   //Strip the '@'
                        //if the file exists in the filesystem, parse it; otherwise do nothing and ignore 
						if (File.Exists(currArg)) 
                            ParseFile(currArg, argDelimiter, arguments);		
					}//if
					else
					{							
						//true if the switch is a parameter or /?
						if (currArg.Trim().IndexOf(argDelimiter) == 0)   
							arguments.Add(currArg.Trim().Substring(1));
					}//else
				}//foreach
	        
				foreach (object arg in arguments) 
				{					
					string currArg = (string) arg;
					// A bare delimiter, such as "/", leaves an empty string and is dropped.
					if (currArg.Length > 0) 
					{
						//split the current switch into args and values
						int valIndex = currArg.IndexOf(valueDelimiter);
						string variable = string.Empty;
						string variableValue = string.Empty;
						// Only the first value delimiter splits the switch. For example,
						// "output:C:\x.cs" gives variable "output" and value "C:\x.cs". A
						// delimiter at position 0 keeps the whole text as the variable.
						if (valIndex > 0) 
						{
							variable = currArg.Substring (0, valIndex);
							// Guards against a trailing delimiter: "output:" gives an empty value
							// rather than a Substring error.
							if ( (valIndex + 1) < currArg.Length)
								variableValue = currArg.Substring (valIndex + 1);
						} 
						else 
							variable = currArg; 

						//new the pair and stuff it into the collection
						_pairs.Add(variable, variableValue);
					}//if
				}//foreach
			}//if
		}//ctor
		#endregion

        /// <summary>
        /// Returns true if the given variable was found in the parameter list
        /// </summary>
        /// <param name="variable"></param>
        /// <returns></returns>
        public bool Exists(string variable)
        {
            // Matching is case-sensitive, so "Output" does not match "output".
            foreach (VVPair p in _pairs)
                if (p.Variable == variable)
                    return true;
            return false;
        }//Exists()

        private void ParseFile(string fileName, char argDelimiter, ArrayList parameters)
        {
            // Reads one switch per line. Trim removes the '\r' left by CRLF line endings. Lines
            // not starting with the delimiter are ignored.
            StreamReader reader = new StreamReader(fileName);
            string[] arguments = reader.ReadToEnd().Split('\n');
            reader.Close();
            
            foreach (string arg in arguments)
            {
                string trimmedArg = arg.Trim();
                if (trimmedArg.IndexOf(argDelimiter) == 0) // true if switch is a variable
                    parameters.Add(trimmedArg.Substring(1));
            }//foreach
        }//ParseFile()

        /// <summary>
        /// Given a variable name, returns a VVPair containing a match.  If no match exists,
        /// an empty VVPair is returned.
        /// </summary>
        public VVPair this[string variable]   
		{        
			// Never returns null. An absent variable yields a fresh VVPair whose Value is empty.
			get { return _pairs[variable]; }
        }//indexer

        /// <summary>
        /// Given a zero-based index, returns a VVPair containing a match.  If no match exists,
        /// an empty VVPair is returned.
        /// </summary>
        public VVPair this[int index]    
		{        
			// An index outside 0..Count-1 throws ArgumentOutOfRangeException from the underlying
			// list.
			get { return _pairs[index]; }
        }//indexer

        #region IDisposable Members

		public void Dispose()
		{
            _pairs.Dispose();
            // After Dispose, any lookup on this parser throws NullReferenceException.
            _pairs = null;
		}

		#endregion

		private VVPairs _pairs = new VVPairs();
	}//class
}//namespace
