/*
 * Base type for legacy event subtypes. It is marked NotMapped so mappers that honor that attribute
 * leave it out of the database model, and it has a generic factory that rebuilds any subtype from
 * Newtonsoft JSON text.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace lorlaVel.Entities.Engagement
{
    /// <summary>
    /// Represents an Engagement Event SubType.
    /// </summary>
    [NotMapped]
    public class LegacyEngagementEvent : ILegacyEngagementEvent
    {
        /// <summary>
        /// Will create an instance of type T and populate with serializedEngagementEvent as JSON.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="serializedEngagementEvent"></param>
        /// <returns></returns>
        public static T EventSubTypeFactory<T>( string serializedEngagementEvent ) where T : ILegacyEngagementEvent
        {
            // Null, empty or whitespace text returns default(T), which is null for class types;
            // malformed JSON makes Newtonsoft throw instead.
            return !string.IsNullOrWhiteSpace( serializedEngagementEvent )
                ? (T)JsonConvert.DeserializeObject( serializedEngagementEvent, typeof( T ) )
                : default( T );
        }
    }
}
