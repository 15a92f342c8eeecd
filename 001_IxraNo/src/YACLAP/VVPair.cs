using System;

namespace YACLAP
{
	/// <summary>
	/// VVPair is a storage class used to hold Variable/Value pairs.  The expectation is that 
	/// these would be extracted from command line arguments.
	/// </summary>
	/// <remarks>
	/// <p>When implementing clients that use YACLAP, the implementation may be:
	/// 
	/// <p><code>
	/// static void Main(string[] args)
	///	{
	///		YACLAP.ArgParser p = new YACLAP.ArgParser(args, '/', ':');
	///		YACLAP.VVPair pair = p["source"];
	///		if (!pair.IsEmpty())
	///			Console.WriteLine("source: " + pair.Value);
	///	}//endmethod
	///	</code>
	///	
	///	<p>With the following command line entry:  myProgram /source:payables.csv, the output would be:
	///   
	///	<p><code>
	///	source: payables.csv
	///	</code>
	///		
	/// </remarks>
	internal class VVPair : IDisposable
	{
		/// <summary>
		/// Both fields start empty, so the pair returned for a missing variable has "" for Variable
		/// and Value, never null.
		/// </summary>
		private string _variable= string.Empty;
		private string _value = string.Empty;
		
		internal VVPair()
		{}
		
		internal VVPair( string variable, string value) : this ()
		{
			_variable = variable;
			_value = value;
		}//ctor()

		public string Variable
		{
			get { return _variable; }
		}//prop
		
		/// <summary>
		/// The setter lets VVPairs replace a duplicate's value. Variable has no setter because
		/// lookups depend on it staying fixed.
		/// </summary>
		public string Value
		{
			get { return _value; }
			set { _value = value ; }
		}//prop

	    #region IDisposable Members

		/// <summary>
		/// Holds no resources. It exists so VVPairs.Dispose can call it uniformly.
		/// </summary>
		public void Dispose()
		{
		}

		#endregion
    }//class
}//namespace
