using Google.Protobuf;

namespace lorlaVel.Utilities;

/// <summary>
/// An entity that builds its own protobuf message.
/// </summary>
public interface IProtoConvertible
{
    IMessage ToProto();
}
