/*
 * Pairs a custom field code with a value of any type for GraphQL.
 */
namespace lorlaVel.Entities
{
    public class CustomField
    {
        public string Code { get; set; }
        [HotChocolate.GraphQLType(typeof(HotChocolate.Types.AnyType))]
        public object Value { get; set; }
    }
}
