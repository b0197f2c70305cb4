namespace lorlaVel
{
	/// <summary>Enumeration of which system is considered the source of information during sync operations.</summary>
	public enum SyncMaster
	{
		/// <summary>The object being synced is never updated in lorlaVel. This is a fairly rare setting, if it means little in this domain context simply set it to lorlaVel</summary>
		None = 0,

		/// <summary>The object being synced is always updated is the domain which took precedence from the last sync. This is the most common setting.</summary>
		lorlaVel = 1,

		/// <summary>The object being synced is always updated in the external domain.</summary>
		External = 2,

		/// <summary>The object being synced can be updated as needed.</summary>
		Both = 3,

		/// <summary>Indicates that the synced object is actually a collection of transactions, which means that it is considered server-master (i.e. true in both domains).</summary>
		Transaction = 4,
	}
}
