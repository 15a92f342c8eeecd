/*
 * Pairs a column name with a member path on Adaptee and builds the CodeDOM return statement that
 * fetches that value in generated code.
 */
using System.Data.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Mapping;
using System.CodeDom;

namespace IxraNo.Data
{
    public class Property
    {
        public string Name { get; private set; }
        public string Accessor { get; private set; }

        public Property(string name, string accessor)
        {
            Name = name;
            Accessor = accessor;
        }
        public virtual CodeStatement InvokeCode
        {
            get
            {
                // A null target emits PrepareValue as an unqualified call, so accessor "Name"
                // yields return PrepareValue(Adaptee.Name).
                return new CodeMethodReturnStatement
                (
                    new CodeMethodInvokeExpression(null, "PrepareValue", new CodePropertyReferenceExpression(new CodeVariableReferenceExpression("Adaptee"), Accessor))
                );
            }
        }
    }
}
