/*
 * Carries one alert: its category, source service, identifiers tying it to a cart, a line and an
 * optional hook, message and detail text, and snippet data with named arguments.
 */
namespace lorlaVel.Entities
{
    using System;
    using System.Collections.Generic;

    public class Alert : ExpandableEntity
    {
        public AlertCategory Category { get; set; }
        public ServiceType Source { get; set; }

        public Guid TypeUid { get; set; }
        public Guid Uid { get; set; }

        public List<string> Message { get; set; }

        public List<string> Detail { get; set; }
        public Guid CartUid { get; set; }
        public Guid LineUid { get; set; }
        public Guid? HookUid { get; set; }
        public string SnippetUrl { get; set; }
        public IList<string> AdditionalData { get; set; }
        public string SnippetCode { get; set; }
        public IDictionary<string, string> SnippetArgs { get; set; }

        /// <summary>
        /// Only Message and Detail start as empty lists; AdditionalData and SnippetArgs stay null
        /// until assigned.
        /// </summary>
        public Alert()
        {
            Message = new List<string>();
            Detail = new List<string>();
        }

    }
}
