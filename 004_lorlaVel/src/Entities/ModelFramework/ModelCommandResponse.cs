/*
 * A command response that may carry a transaction Uid; IsNewTransaction starts as false.
 */
using lorlaVel.Commands;
using System;

namespace lorlaVel.Entities.ModelFramework
{
  public class ModelCommandResponse : CommandResponse
  {
    public ModelCommandResponse()
    {
      IsNewTransaction = false;
    }

    public Guid? TransactionUid { get; set; }
    public bool IsNewTransaction { get; set; }

  }
}
