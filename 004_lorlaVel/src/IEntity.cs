using System;

namespace lorlaVel
{
    /// <summary>
    /// An entity the platform addresses by its Uid.
    /// </summary>
    public interface IEntity
    {
        Guid Uid { get; set; }
    }
}
