/*
 * A List<string> under its own name that adds no members.
 */
using System.Collections.Generic;

namespace lorlaVel.Entities.Common
{
    public class StringList : List<string>
    {
    }
}
