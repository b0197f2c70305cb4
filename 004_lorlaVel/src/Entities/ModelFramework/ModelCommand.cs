/*
 * Base for commands stored as entities. The constructor stamps Created and Updated with one shared
 * UTC time and starts each command as Pending, with no retries and no new entity. Each subclass
 * must say, through GetEntityUid, which entity Uid the command targets.
 */
using lorlaVel.Commands;
using lorlaVel.Utilities;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace lorlaVel.Entities.ModelFramework
{
  public abstract class ModelCommand : ModelEntity, ICommand
  {
    public ModelCommand()
    {
      Created = Updated = DateTime.UtcNow;
      Status = CommandStatus.Pending;
      NewEntityCreated = false;
      RetryCount = 0;
    }

    public override int Id { get; set; }

    public override DateTime Updated { get; set; }
    public CommandStatus Status { get; set; }
    public string StatusMessage { get; set; }
    public bool NewEntityCreated { get; set; }
    public string ExternalId { get; set; }
    public int? ApplicationSystemId { get; set; }
    public string StoreCode { get; set; }
    public string DeviceCode { get; set; }
    public int RetryCount { get; set; }

    public abstract Guid? GetEntityUid();
  }
}
