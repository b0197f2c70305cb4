namespace lorlaVel.Entities.ModelFramework
{
    /// <summary>
    /// An entity stored by the platform's model framework.
    /// </summary>
    public interface IEntityMaster : IEntity
    {
    }
}
