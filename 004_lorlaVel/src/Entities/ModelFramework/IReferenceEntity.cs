namespace lorlaVel.Entities.ModelFramework
{
    /// <summary>
    /// An entity also known by a unique Code.
    /// </summary>
    public interface IReferenceEntity : IEntity
    {
        string Code { get; set; }
    }
}
