/*
 * Lists allowed values per custom field code and round-trips the whole list as JSON through
 * Serialized.
 */
using System.Collections.Generic;
using lorlaVel.Entities.Common;
using Newtonsoft.Json;

namespace lorlaVel.Entities
{
    public class CustomFieldOption
    {
        public string CustomFieldCode { get; set; }
        public StringList CustomFieldValues { get; set; }
    }

    public class CustomFieldOptions : List<CustomFieldOption>
    {
        public string Serialized
        {
            get => JsonConvert.SerializeObject(this);
            set
            {
                // Null or empty input leaves the list as it is; valid JSON replaces all contents,
                // and the JSON literal null just clears it.
                if (string.IsNullOrEmpty(value))
                    return;

                var result = JsonConvert.DeserializeObject<List<CustomFieldOption>>(value);

                Clear();
                if (result != null)
                    AddRange(result);
            }
        }
    }
}
