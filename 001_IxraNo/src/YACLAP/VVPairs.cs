using System;
using System.Collections;

namespace YACLAP
{
	/// <summary>
	/// Strongly typed collection of YACLAP.VVPair objects.  Should 
	/// not be used directly; instead, manipulate YACLAP.VVPair objects.
	/// </summary>
	internal class VVPairs : CollectionBase, IDisposable
	{
		internal VVPairs()
		{
		}//ctor()

		/// <summary>
		/// A repeated variable keeps its original position and takes the newest value.
		/// </summary>
		public void Add(string variable, string value)
		{	
			foreach (VVPair pair in List)
			{
				if (pair.Variable == variable)
				{	
					pair.Value = value;
					return;
				}//if
			}//foreach
			VVPair newPair = new VVPair(variable, value);
			List.Add(newPair);
		}//Add()

        public VVPair this[string variable]
        {
            get
            {
                foreach (VVPair pair in List)
                    if (pair.Variable == variable)
                        return pair;
				// This empty pair is not added to the list, so setting its Value leaves the
				// collection unchanged.
				return new VVPair();
            }
        }//indexer

        public VVPair this[int index]
        {
            get { return (VVPair) List[index]; }
        }

        #region IDisposable Members

		public void Dispose()
		{
            foreach (VVPair pair in List) pair.Dispose();
            // Clears the pairs, so Count becomes 0 afterwards.
            List.Clear();
		}

		#endregion
	}//class
}//namespace
