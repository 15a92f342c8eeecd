/*
 * Turns an entity's single-valued navigation properties into relationship properties by looking up
 * each association in the storage space. It reads EdmAdapter's static Workspace and
 * StorageNamespace, so EdmAdapter.LoadEntities must already have run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity.Core.Metadata.Edm;
using System.Collections;

namespace IxraNo.Data
{
    internal static class Extensions
    {
        internal static IEnumerable<Property> Relationships(this EntityType entity)
        {
            return from property in entity.NavigationProperties
                   where property.ToEndMember.RelationshipMultiplicity != RelationshipMultiplicity.Many
                   select property.Relationship();
        }

        internal static Property Relationship(this NavigationProperty navigationProperty)
        {
            // The conceptual association's name is qualified with the storage namespace, so the
            // lookup needs an association of the same name in the storage model.
            string fullName = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", EdmAdapter.StorageNamespace, navigationProperty.ToEndMember.DeclaringType.Name);

            AssociationType association = EdmAdapter.Workspace.GetItem<AssociationType>(fullName, DataSpace.SSpace);
            // Single throws unless there is exactly one referential constraint with exactly one
            // column on each side.
            string foreignName = association.ReferentialConstraints.Single().ToProperties.Single().Name;
            string primaryName = association.ReferentialConstraints.Single().FromProperties.Single().Name;
            
            return new IxraNo.Data.EdmProperty(foreignName, navigationProperty.Name, primaryName);
        }
    }
}
