namespace lorlaVel.Entities.Authorization
{
    /// <summary>
    /// Wire shape of a permission on a service's permission manifest.
    /// </summary>
    public sealed class PermissionManifestEntry
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ServiceNamespace { get; set; }
        public string ResourceType { get; set; }
        public bool IsClientScoped { get; set; }
        public bool IsHighRisk { get; set; }
    }
}
