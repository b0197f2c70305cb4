/*
 * Kinds of provision line that attach a behavior to a service. A filter on this value selects
 * which lines apply, and each member ties one kind of item to the service.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	/// <summary>
	/// Used as a filter for provision lines that activate service behaviors.
	/// </summary>
	public enum ServiceActivityType
	{
		/// <summary>
		/// Zero is the unset default and names no line kind.
		/// </summary>
		[OriginalName("ServiceActivityType_Undefined")]
		Undefined = 0,
		/// <summary>
		/// A line which associates a specific system process with a service.
		/// </summary>
		[OriginalName("ServiceActivityType_Chore")]
		Chore = 1,

		/// <summary>
		/// A line which associates a plugin with a service.
		/// </summary>
		[OriginalName("ServiceActivityType_Action")]
		Action = 2,

		/// <summary>
		/// A line which associates a point access with a service, implying which door/location requires the service to allow access.
		/// </summary>
		[OriginalName("ServiceActivityType_AccessControl")]
		AccessControl = 3,

		/// <summary>
		/// A line which associates an identity with a service.
		/// </summary>
		[OriginalName("ServiceActivityType_Identity")]
		Identity = 4,
	}
}
