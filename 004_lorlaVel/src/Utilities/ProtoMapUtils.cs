using System;
using Google.Protobuf;
using lorlaVel.Entities;

namespace lorlaVel.Utilities;

/// <summary>
/// Helpers for entities that build their protobuf messages by hand.
/// </summary>
public static class ProtoMapUtils
{
    public static ByteString GuidToBytes(Guid guid) => ByteString.CopyFrom(guid.ToByteArray());

    /// <summary>
    /// Copies the entity's custom fields into the message's Expandable container, converted and
    /// with blank keys skipped as ProtoMapper does.
    /// </summary>
    public static ExpandableEntityBase MapExpandableBaseToDto(this ExpandableEntity entity)
    {
        var dto = new ExpandableEntityBase();
        if (entity.CustomFields == null) return dto;
        foreach (var kvp in entity.CustomFields)
            if (!string.IsNullOrWhiteSpace(kvp.Key)) dto.CustomFields[kvp.Key] = ProtoMapper.ConvertToProtoValue(kvp.Value);
        return dto;
    }
}
