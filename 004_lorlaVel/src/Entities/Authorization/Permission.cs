using System;

namespace lorlaVel.Entities.Authorization
{
    /// <summary>
    /// A named permission that a route can demand. Services declare their permissions in code.
    /// <para>
    /// A permission may carry a <see cref="ResourceType"/>; permissions with a null
    /// <see cref="ResourceType"/> are service-wide.
    /// </para>
    /// A permission implicitly converts to its string <see cref="Code"/>, so it can be matched
    /// against granted code lists.
    /// </summary>
    public sealed class Permission : IEquatable<Permission>
    {
        public Permission(
            string code,
            string name = null,
            string description = null,
            string serviceNamespace = null,
            string resourceType = null,
            bool isClientScoped = false,
            bool isHighRisk = false)
        {
            if (string.IsNullOrWhiteSpace(code))
                throw new ArgumentException("Permission code is required.", nameof(code));

            // The code is stored as given, without trimming or case folding.
            Code = code;
            Name = name;
            Description = description;
            // A blank or whitespace-only namespace counts as omitted and is derived from the code.
            ServiceNamespace = string.IsNullOrWhiteSpace(serviceNamespace)
                ? DeriveNamespace(code)
                : serviceNamespace;
            ResourceType = resourceType;
            IsClientScoped = isClientScoped;
            IsHighRisk = isHighRisk;
        }

        /// <summary>The permission code — the stable identifier of the permission.</summary>
        public string Code { get; }

        /// <summary>Human-friendly name.</summary>
        public string Name { get; }

        /// <summary>Human-friendly description.</summary>
        public string Description { get; }

        /// <summary>Service family for grouping (derived from the code's namespace prefix if omitted).</summary>
        public string ServiceNamespace { get; }

        /// <summary>Resource type this permission applies to, or null if service-wide.</summary>
        public string ResourceType { get; }

        /// <summary>
        /// True when the permission is acted on within a client's data, so a grant can be
        /// limited to all clients or an explicitly picked set. Defaults to false.
        /// </summary>
        public bool IsClientScoped { get; }

        /// <summary>
        /// True when the permission is dangerous enough that a grant should surface a warning.
        /// Defaults to false; the service author flags it explicitly.
        /// </summary>
        public bool IsHighRisk { get; }

        public override string ToString() => Code;

        /// <summary>
        /// A null permission converts to a null string rather than throwing.
        /// </summary>
        public static implicit operator string(Permission permission) => permission?.Code;

        /// <summary>
        /// Codes match ignoring case, so "Billing:Read" equals "billing:read". The other fields
        /// play no part in equality.
        /// </summary>
        public bool Equals(Permission other) => other != null && string.Equals(Code, other.Code, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => Equals(obj as Permission);

        /// <summary>
        /// Hashes with the same case-insensitive comparer as Equals, so codes differing only in
        /// case land in the same hash set or dictionary slot.
        /// </summary>
        public override int GetHashCode() => Code == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Code);

        /// <summary>Project to the wire shape a service serves on its permission manifest.</summary>
        public PermissionManifestEntry ToManifestEntry() => new PermissionManifestEntry
        {
            Code = Code,
            Name = Name,
            Description = Description,
            ServiceNamespace = ServiceNamespace,
            ResourceType = ResourceType,
            IsClientScoped = IsClientScoped,
            IsHighRisk = IsHighRisk,
        };

        private static string DeriveNamespace(string code)
        {
            var colon = code.IndexOf(':');
            // Takes the text before the first colon, so "billing:invoice.read" groups under
            // "billing". A code with no colon, or one that starts with a colon, is used whole as
            // its own namespace.
            return colon > 0 ? code.Substring(0, colon) : code;
        }
    }
}
