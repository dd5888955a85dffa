/*
 * Pins down how registration parameters handle types. Values parse into string, int, DateTime or
 * Uri, and any other type parses to null. GetSupportedTypes lists exactly those four types, in
 * that order, by assembly-qualified name. ValidateValue accepts or rejects text for each type and
 * throws ArgumentException for a type it does not support.
 */
using System;
using System.Data;
using EPiServer.WebParts.UI.Admin;
using Xunit;

namespace EPiServer.WebParts.Tests
{
    public class ParameterTests
    {
        /// <summary>
        /// Builds a parameter in memory, without the store, so GetParsedValue is tested on its own.
        /// </summary>
        private static WebPartRegistrationParameter Parameter(Type type, string value)
        {
            WebPartRegistrationParameter parameter = new WebPartRegistrationParameter();
            parameter.Type = type;
            parameter.Value = value;
            return parameter;
        }

        [Fact]
        public void ParsedValueFollowsTheSupportedTypes()
        {
            Assert.Equal("text", Parameter(typeof(string), "text").GetParsedValue());
            Assert.Equal(42, Parameter(typeof(int), "42").GetParsedValue());
            Assert.Equal(new DateTime(2026, 12, 14), Parameter(typeof(DateTime), "2026-12-14").GetParsedValue());
            Assert.Equal(new Uri("http://example.org/"), Parameter(typeof(Uri), "http://example.org/").GetParsedValue());
            // bool is not a supported type, so even valid boolean text parses to null instead of
            // throwing.
            Assert.Null(Parameter(typeof(bool), "true").GetParsedValue());
        }

        [Fact]
        public void SupportedTypesAreListedByAssemblyQualifiedName()
        {
            DataTable types = WebPartRegistrationParameter.GetSupportedTypes();
            string[] names = new string[types.Rows.Count];
            for (int i = 0; i < names.Length; i++)
            {
                // Each row carries the type's assembly-qualified name in the AssemblyQualifiedName
                // column, and the order of the rows is asserted too.
                names[i] = (string)types.Rows[i]["AssemblyQualifiedName"];
            }
            Assert.Equal(new string[] { typeof(string).AssemblyQualifiedName, typeof(int).AssemblyQualifiedName, typeof(DateTime).AssemblyQualifiedName, typeof(Uri).AssemblyQualifiedName }, names);
        }

        [Fact]
        public void ValueIsValidatedPerTypeAndAnUnsupportedTypeThrows()
        {
            // Empty text is a valid string value.
            Assert.True(WebPartRegistrationParameterFactory.ValidateValue("", typeof(string).AssemblyQualifiedName));
            Assert.True(WebPartRegistrationParameterFactory.ValidateValue("12", typeof(int).AssemblyQualifiedName));
            Assert.False(WebPartRegistrationParameterFactory.ValidateValue("abc", typeof(int).AssemblyQualifiedName));
            Assert.True(WebPartRegistrationParameterFactory.ValidateValue("2026-12-14", typeof(DateTime).AssemblyQualifiedName));
            Assert.False(WebPartRegistrationParameterFactory.ValidateValue("yesterday", typeof(DateTime).AssemblyQualifiedName));
            Assert.True(WebPartRegistrationParameterFactory.ValidateValue("http://example.org/", typeof(Uri).AssemblyQualifiedName));
            // A relative path is rejected for Uri, while the absolute one above passes.
            Assert.False(WebPartRegistrationParameterFactory.ValidateValue("portal/page", typeof(Uri).AssemblyQualifiedName));
            // This overload takes a Type, not its name, and throws ArgumentException because bool
            // is unsupported.
            Assert.Throws<ArgumentException>(delegate { WebPartRegistrationParameterFactory.ValidateValue("true", typeof(bool)); });
        }
    }
}
