/*
 * Returns an expandable entity's custom-field dictionary, or a new empty one when that dictionary
 * is null.
 */
using System.Collections.Generic;
using lorlaVel.Entities;

namespace lorlaVel.Utilities;

public static class ExpandableEntityExtensions
{
    public static Dictionary<string, object> GetAdditionalProperties(this ExpandableEntity entity)
    {
        // A fallback dictionary is not stored on the entity, so entries added to it are lost.
        return entity.CustomFields ?? new Dictionary<string, object>();
    }
}
