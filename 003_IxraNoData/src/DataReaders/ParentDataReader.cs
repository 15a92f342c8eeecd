/*
 * Exposes Parent entities through the base adapter as a reader with columns ParentId and
 * ParentData, read from the current entity.
 */
namespace IxraNo.Data.DataReaders
{
    using System.Collections.Generic;

    public class ParentDataReader : TypedDataReaderAdapterBase<Parent>
    {
        private static readonly IList<string> MemberList = new string[] {"ParentId", "ParentData"};

        public ParentDataReader(IEnumerable<Parent> entities)
            : base(entities)
        {
        }

        /// <summary>
        /// Names match case-insensitively, so "parentid" works too; any other name throws
        /// KeyNotFoundException.
        /// </summary>
        public override object this[string name]=>
            name.ToUpperInvariant() switch
            {
                "PARENTID" => PrepareValue(Adaptee.ParentId),
                "PARENTDATA" => PrepareValue(Adaptee.ParentData),
                _=> throw new KeyNotFoundException(),
            };

        protected override IList<string> Members=>MemberList;
    }
}
