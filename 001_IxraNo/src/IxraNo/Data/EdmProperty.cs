/*
 * Describes a value read through a nested member of the generated code's Adaptee. It emits a
 * CodeDOM statement that returns DBNull.Value when the outer member is null, so that member is
 * never dereferenced.
 */
using System;
using System.Data.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Mapping;
using System.CodeDom;
using System.Globalization;

namespace IxraNo.Data
{
    public class EdmProperty : Property
    {
        public string TypeName { get; private set; }
        public string TypeProperty { get; private set; }

        /// <summary>
        /// The accessor joins both names with a dot, so "Address" and "City" give "Address.City".
        /// Invariant culture keeps that format the same on every machine.
        /// </summary>
        public EdmProperty(string name, string typeName, string typeProperty)
            : base(name, string.Format(CultureInfo.InvariantCulture, "{0}.{1}", typeName, typeProperty))
        {
            TypeName = typeName;
            TypeProperty = typeProperty;
        }
        public override CodeStatement InvokeCode
        {
            get
            {
                // Emits if (Adaptee.Address == null) return DBNull.Value; otherwise it falls back
                // to the base return of PrepareValue(Adaptee.Address.City).
                return new CodeConditionStatement
                (
                    new CodeBinaryOperatorExpression
                    (
                        new CodePropertyReferenceExpression(new CodeVariableReferenceExpression("Adaptee"), TypeName), CodeBinaryOperatorType.IdentityEquality,
                        new CodePrimitiveExpression(null)
                    ),
                    new CodeStatement[] { new CodeMethodReturnStatement(new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(typeof(DBNull)), "Value")) },
                    new CodeStatement[] { base.InvokeCode }
                );
            }
        }
    }
}
