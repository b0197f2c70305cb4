// Declarations of the GraphQL schema attributes the entities carry; the HotChocolate package does
// not serve net48, and nothing here builds a GraphQL schema.
using System;

namespace HotChocolate
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class GraphQLIgnoreAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class GraphQLTypeAttribute : Attribute
    {
        public GraphQLTypeAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
    }
}
