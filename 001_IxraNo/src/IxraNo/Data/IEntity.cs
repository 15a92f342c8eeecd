/*
 * Contract the generator reads: an entity name and its properties.
 */
using System.Collections.Generic;
using System.CodeDom;

namespace IxraNo.Data
{
    public interface IEntity
    {
        string Name { get; }
        IList<Property> Properties { get; }
    }
}
