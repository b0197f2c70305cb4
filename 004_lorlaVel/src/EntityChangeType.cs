namespace lorlaVel
{
    /// <summary>
    /// Kind of change sent in an EntityChange. Add, AddOrUpdate, Upsert, Updated and EntitySaved
    /// store the entity; Delete, Deleted and EntityDeleted remove it.
    /// </summary>
    public enum EntityChangeType
    {
        Add = 0,
        AddOrUpdate = 1,
        Upsert = 2,
        Updated = 3,
        EntitySaved = 4,
        Delete = 5,
        Deleted = 6,
        EntityDeleted = 7
    }
}
