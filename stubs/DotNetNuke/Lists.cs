// Stand-in for the DotNetNuke portal (a host program, not rebuilt): its lists, holding only the
// profile data type that the plug-in asks for.
using System.Collections.Generic;
using System.Linq;

namespace DotNetNuke.Common.Lists
{
    public class ListEntryInfo
    {
        public int EntryID { get; set; }
        public string ListName { get; set; }
        public string Value { get; set; }
    }

    public class ListController
    {
        private static readonly List<ListEntryInfo> entries = new List<ListEntryInfo>
            {
                new ListEntryInfo { EntryID = 1, ListName = "DataType", Value = "Text" },
            };

        public ListEntryInfo GetListEntryInfo(string listName, string value)
        {
            return entries.SingleOrDefault(entry => entry.ListName == listName && entry.Value == value);
        }
    }
}
