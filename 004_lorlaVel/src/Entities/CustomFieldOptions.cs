/*
 * A list of CustomFieldOption whose Serialized property round-trips the whole list as JSON through
 * Newtonsoft.Json. Null or empty text leaves the list unchanged, while the JSON literal null
 * clears it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace lorlaVel.Entities
{
    public class CustomFieldOptions : List<CustomFieldOption>
    {
        public string Serialized
        {
            get
            {
                return JsonConvert.SerializeObject(this);
            }
            set
            {
                if (string.IsNullOrEmpty(value)) return;

                var list = JsonConvert.DeserializeObject<List<CustomFieldOption>>(value);
                this.Clear();
                if(list != null)
                    this.AddRange(list);
            }
        }
    }
}
