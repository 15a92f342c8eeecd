using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Mapping;
using System.Reflection;

namespace IxraNo.Data
{
    public class TypeAdapter : IEntity
    {
        private Type Type { get; set; }

        public TypeAdapter(Type type)
        {
            Type = type;
        }
        public string Name { get { return Type.Name; } }

        /// <summary>
        /// Static, getter-less and indexed properties are skipped, as generated code can't read them
        /// from an instance. Each name is both column name and accessor, and a new list is built on
        /// every call.
        /// </summary>
        public IList<Property> Properties { get {
            return Type
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(property => property.GetGetMethod() != null && !property.GetIndexParameters().Any())
                .Select(property => new Property(property.Name, property.Name))
                .ToList();
        } }
    }
}
