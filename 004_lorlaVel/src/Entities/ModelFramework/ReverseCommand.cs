/*
 * A command that names another command by Uid; GetEntityUid returns that Uid as its target.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace lorlaVel.Entities.ModelFramework
{

  public class ReverseCommand : ModelCommand
  {
    public ReverseCommand() : base()
    {
    }

    public Guid CommandUid { get; set; }

    public override Guid? GetEntityUid() => CommandUid;
  }
}
