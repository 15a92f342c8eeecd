/*
 * Exposes Sample entities through the base adapter as a four-column reader, whose ParentId column
 * comes from the related Parent rather than from a field of the Sample.
 */
namespace IxraNo.Data.DataReaders
{
    using System;
    using System.Collections.Generic;

    public class SampleDataReader : TypedDataReaderAdapterBase<Sample>
    {
        private static readonly IList<string> MemberList = new string[]
                                                           {
                                                               "SampleId", "Name", "Data", "ParentId"
                                                           };

        public SampleDataReader(IEnumerable<Sample> entities)
            : base(entities)
        {
        }

        /// <summary>
        /// Names are upper-cased before matching, so lookups ignore case; an unlisted name throws
        /// KeyNotFoundException.
        /// </summary>
        public override object this[string name]=>
            name.ToUpperInvariant() switch
            {
                "SAMPLEID" => PrepareValue(Adaptee.SampleId),
                "NAME" => PrepareValue(Adaptee.Name),
                "DATA" => PrepareValue(Adaptee.Data),
                "PARENTID" => Adaptee.Parent==null ? DBNull.Value : PrepareValue(Adaptee.Parent.ParentId),
                _=> throw new KeyNotFoundException(),
            };

        protected override IList<string> Members=>MemberList;
    }
}
