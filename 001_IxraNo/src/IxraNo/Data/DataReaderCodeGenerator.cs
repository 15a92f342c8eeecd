/*
 * Builds a CodeDOM tree with one public class per entity, named after the entity plus "DataReader"
 * and deriving from IxraNo.Data.TypedDataReaderAdapterBase of that entity. GenerateDataReaders
 * collects those classes into one namespace, and GenerateTypeDeclaration assembles each class.
 * Each class gets a static list of property names, a constructor that hands the entity sequence to
 * the base class, and a Members override returning that list. It also gets an Item override that
 * upper-cases the requested name, tests it against each property in turn, and throws
 * KeyNotFoundException when nothing takes over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.CodeDom;
using System.CodeDom.Compiler;

namespace IxraNo.Data
{
    public static class DataReaderCodeGenerator
    {
        /// <summary>
        /// Everything goes into one namespace, IxraNo.Data.DataReaders. An empty sequence still
        /// yields that namespace with no types.
        /// </summary>
        public static CodeCompileUnit GenerateDataReaders(IEnumerable<IEntity> entities)
        {
            if (entities == null) throw new ArgumentNullException("entities");

            CodeCompileUnit compileUnit = new CodeCompileUnit();
            CodeNamespace nameSpace = new CodeNamespace("IxraNo.Data.DataReaders");
            
            // Select is lazy, so each declaration is built only when the loop below enumerates it,
            // and the source sequence is walked once here.
            var types = entities.Select(entity => GenerateTypeDeclaration(entity));
            
            compileUnit.Namespaces.Add(nameSpace);
            foreach(var type in types)
                nameSpace.Types.Add(type);

            return compileUnit;
        }

        public static CodeTypeDeclaration GenerateTypeDeclaration(IEntity entity)
        {
            CodeTypeDeclaration type = new CodeTypeDeclaration(entity.Name + "DataReader");
            // Element order follows entity.Properties; properties Id and Name give new string[] {
            // "Id", "Name" }.
            CodeArrayCreateExpression memberList = new CodeArrayCreateExpression(typeof(string[]), entity.Properties.Select(member => new CodePrimitiveExpression(member.Name)).ToArray());
            CodeMemberField memberListDeclaration = new CodeMemberField(typeof(IList<string>), "MemberList");
            CodeConstructor constructor = new CodeConstructor();
            // entity.Name is emitted unqualified, so the generated file compiles only if that name
            // resolves from IxraNo.Data.DataReaders.
            CodeParameterDeclarationExpression parameter = new CodeParameterDeclarationExpression(new CodeTypeReference("System.Collections.Generic.IEnumerable", new CodeTypeReference(entity.Name)), "entities");
            CodeVariableReferenceExpression parameterReference = new CodeVariableReferenceExpression("entities");
            CodeMemberProperty members = new CodeMemberProperty();
            CodeTypeReference membersReturnType = new CodeTypeReference(typeof(IList<string>));
            // A null target emits a bare reference to MemberList, which resolves to the static
            // field in the same class.
            CodeMethodReturnStatement returnMemberList = new CodeMethodReturnStatement(new CodeFieldReferenceExpression(null, "MemberList"));
            CodeMemberProperty getValueMethod = new CodeMemberProperty();
            CodeTypeReference getValueReturnType = new CodeTypeReference(typeof(object));
            // The generated getter upper-cases with the invariant culture, so "customerId" becomes
            // "CUSTOMERID" and matches the constant from a property named "CustomerId"; a null
            // name fails there at run time.
            CodeVariableDeclarationStatement normalizeName = new CodeVariableDeclarationStatement(typeof(string), "upperName", new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("name"), "ToUpperInvariant"));
            IEnumerable<CodeStatement> ifStatements = GenerateIfStatements(entity);
            // Emitted after all the if statements, so it runs when no condition matched or when a
            // matching body does not leave the getter.
            CodeThrowExceptionStatement exceptionThrow = new CodeThrowExceptionStatement(new CodeObjectCreateExpression(new CodeTypeReference(typeof(KeyNotFoundException))));

            type.Attributes = MemberAttributes.Public;
            type.BaseTypes.Add(new CodeTypeReference("IxraNo.Data.TypedDataReaderAdapterBase", new CodeTypeReference(entity.Name)));
            type.Members.Add(memberListDeclaration);
            type.Members.Add(constructor);
            type.Members.Add(getValueMethod);
            type.Members.Add(members);

            // Static, so every instance of the generated class shares the single name array built
            // from the initializer.
            memberListDeclaration.Attributes = MemberAttributes.Static | MemberAttributes.Private;
            memberListDeclaration.InitExpression = memberList;

            constructor.Attributes = MemberAttributes.Public;
            constructor.Parameters.Add(parameter);
            constructor.BaseConstructorArgs.Add(parameterReference);

            members.Name = "Members";
            // Family maps to protected in the generated code.
            members.Attributes = MemberAttributes.Family | MemberAttributes.Override;
            members.Type = membersReturnType;
            members.GetStatements.Add(returnMemberList);

            // A parameterized property named Item is written by the C# provider as an indexer,
            // this[string name].
            getValueMethod.Name = "Item";
            getValueMethod.Attributes = MemberAttributes.Public | MemberAttributes.Override;
            getValueMethod.Type = getValueReturnType;
            getValueMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "name"));
            getValueMethod.GetStatements.Add(normalizeName);
            getValueMethod.GetStatements.AddRange(ifStatements.ToArray());
            getValueMethod.GetStatements.Add(exceptionThrow);

            return type;
        }

        private static IEnumerable<CodeStatement> GenerateIfStatements(IEntity entity)
        {
            List<CodeStatement> statements = new List<CodeStatement>();
            
            // One condition per property, tested in property order; two names that differ only in
            // case give identical conditions, and the earlier one is tested first.
            foreach (var property in entity.Properties)
                statements.Add(new CodeConditionStatement(
                    new CodeMethodInvokeExpression(
                        new CodeVariableReferenceExpression("upperName"),
                        "Equals",
                        new CodePrimitiveExpression(property.Name.ToUpperInvariant())
                    ),
                    property.InvokeCode
                ));

            return statements;
        }

    }
}
