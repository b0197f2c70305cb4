/*
 * Base entity that adds an optional command Uid to the ModelEntity fields.
 */
using lorlaVel.Entities.ModelFramework;
using System;

namespace lorlaVel.Entities.ModelFramework
{
  public abstract class ModelTransactionEntity : ModelEntity
  {
    public ModelTransactionEntity()
      : base()
    {

    }

    #region ITransactionEntity Implementation
    public Guid? CommandUid { get; set; }
    #endregion

  }
}
