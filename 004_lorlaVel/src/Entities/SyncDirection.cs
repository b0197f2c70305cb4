using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	/// <summary>Enumeration of which sync operations can be used for an object.</summary>
	public enum SyncDirection
	{
		/// <summary>No synchronization can occur.</summary>
		[OriginalName("SyncDirection_None")]
		None = 0,

		/// <summary>Data can be imported into this domain from the external system, but data cannot be exported or updated.</summary>
		[OriginalName("SyncDirection_Import")]
		Import = 1,

		/// <summary>Data can be exported (meaning updated) in the external system, but data cannot be imported or updated.</summary>
		[OriginalName("SyncDirection_Export")]
		Export = 2,

		/// <summary>Synchronization can occur in either direction, though not simultaneously. The direction of synchronization is determined according to the sync ownership rules.</summary>
		[OriginalName("SyncDirection_Both")]
		Both = 3,
	}
}
