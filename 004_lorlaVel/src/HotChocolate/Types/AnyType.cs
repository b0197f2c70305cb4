namespace HotChocolate.Types
{
    /// <summary>
    /// The GraphQL scalar that takes any value.
    /// </summary>
    public sealed class AnyType
    {
    }
}
