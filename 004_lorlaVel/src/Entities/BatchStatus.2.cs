/*
 * Gives the lifecycle states of a batch; Undefined at 0 is what an uninitialized field or an unset
 * protobuf value holds.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;

public enum BatchStatus
{
      [OriginalName("BatchStatus_Undefined")]
      Undefined = 0,

      [OriginalName("BatchStatus_Open")]
      Open = 1,

      [OriginalName("BatchStatus_Canceled")]
      Canceled = 2,

      [OriginalName("BatchStatus_Closed")]
      Closed = 3
}
