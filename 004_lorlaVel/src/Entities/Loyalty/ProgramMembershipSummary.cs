/*
 * Summarizes a program membership and gives it identity equality: two summaries are equal, and
 * hash alike, when their Uid values match, whatever their dates. The == and != operators go
 * through object.Equals, so null on either side is handled.
 */
using lorlaVel.Entities.ModelFramework;
using System;

namespace lorlaVel.Entities.Loyalty
{
  public class ProgramMembershipSummary : IEntity
  {
    public Guid Uid { get; set; }
    public Guid ProgramUid { get; set; }
    public DateTime Created { get; set; }

    public DateTime? Expiration { get; set; }

    protected bool Equals(ProgramMembershipSummary other)
    {
      return Uid.Equals(other.Uid);
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      // The exact type check means a subclass instance never equals a base instance that has the
      // same Uid.
      if (obj.GetType() != GetType()) return false;
      return Equals((ProgramMembershipSummary)obj);
    }

    public override int GetHashCode()
    {
      return Uid.GetHashCode();
    }

    public static bool operator ==(ProgramMembershipSummary left, ProgramMembershipSummary right)
    {
      return Equals(left, right);
    }

    public static bool operator !=(ProgramMembershipSummary left, ProgramMembershipSummary right)
    {
      return !Equals(left, right);
    }
  }
}
