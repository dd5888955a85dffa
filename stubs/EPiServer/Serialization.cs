// Stand-in for the CMS host's serializer schemas (EPiServer.Implementation.Serialization), on top
// of the in-memory object store in BaseLibrary.cs.
using System;
using EPiServer.BaseLibrary;

namespace EPiServer.Implementation.Serialization
{
    public static class TypeSchemaBuilder
    {
        /// <summary>
        /// Records the schema of the type; a type registered twice throws ObjectStoreException.
        /// </summary>
        public static void RegisterSchemaAndType(string name, Type type)
        {
            Context.Repository.RegisterSchema(new TypeSchema(name, type));
        }
    }
}
