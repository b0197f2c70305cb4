/*
 * Pairs a custom field code with a StringList of values for that field.
 */
using lorlaVel.Entities.Common;

namespace lorlaVel.Entities
{
    public class CustomFieldOption
    {
        public CustomFieldOption()
        { }

        public string CustomFieldCode { get; set; }
        public StringList CustomFieldValues { get; set; }
    }
}
