/*
 * Builds and exposes the protobuf descriptor for lorlaVelEntities.proto, which reflection-based
 * protobuf code reads for message and field metadata. The static constructor decodes an embedded
 * base64 descriptor and links it with the descriptors of the four files it depends on. It also
 * maps the one described message to the ServiceUrls class and its parser. The linked result is
 * kept in a private static field and read through the Descriptor property.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace lorlaVel.Entities.Protos {

  /// <summary>Holder for reflection information generated from lorlaVelEntities.proto</summary>
  public static partial class LorlaVelEntitiesReflection {
    #region Descriptor
    /// <summary>File descriptor for lorlaVelEntities.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Always returns the one instance built by the static constructor. The runtime runs that
      // constructor before this first access, so callers cannot observe a null value.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor. It holds the linked descriptor, not the raw encoded
    /// bytes.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once per application domain. If decoding or linking throws here, the type stays
    /// unusable and every later access raises TypeInitializationException.
    /// </summary>
    static LorlaVelEntitiesReflection() {
      // The string pieces are joined in order into one base64 text. Editing or reordering any
      // piece changes the decoded bytes, which then no longer describe the intended message.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChRiTG95YWxFbnRpdGllcy5wcm90bxIPYkxveWFsLkVudGl0aWVzGh9nb29n",
            "bGUvcHJvdG9idWYvdGltZXN0YW1wLnByb3RvGhxnb29nbGUvcHJvdG9idWYv",
            "c3RydWN0LnByb3RvGhRWc2ZHbG9iYWxFbnVtcy5wcm90bxoRYkxveWFsVHlw",
            "ZXMucHJvdG8i1wYKC1NlcnZpY2VVcmxzEhAKA3VpZBgBIAEoDEgAiAEBEhkK",
            "DGxvZ2luX2RvbWFpbhgCIAEoCUgBiAEBEhkKDGRpcmVjdG9yX3VybBgDIAEo",
            "CUgCiAEBEh0KEHBvc19zbmlwcGV0c191cmwYBCABKAlIA4gBARIdChB3ZWJf",
            "c25pcHBldHNfdXJsGAUgASgJSASIAQESGwoObXlfcmV3YXJkc191cmwYBiAB",
            "KAlIBYgBARIZCgxncmlkX2FwaV91cmwYByABKAlIBogBARIjChZsb3lhbHR5",
            "X2VuZ2luZV9hcGlfdXJsGAggASgJSAeIAQESJgoZZW5nYWdlbWVudF9lbmdp",
            "bmVfYXBpX3VybBgJIAEoCUgIiAEBEiEKFG9yZGVyX2VuZ2luZV9hcGlfdXJs",
            "GAogASgJSAmIAQESLQogc2VydmljZV9wcm92aWRlcl9nYXRld2F5X2FwaV91",
            "cmwYCyABKAlICogBARIhChR3ZWJfc25pcHBldHNfYXBpX3VybBgMIAEoCUgL",
            "iAEBEhwKD3BheW1lbnRfYXBpX3VybBgNIAEoCUgMiAEBEhwKD2xvZ2dpbmdf",
            "YXBpX3VybBgOIAEoCUgNiAEBEh0KEGRpcmVjdG9yX2FwaV91cmwYDyABKAlI",
            "DogBARIYCgt2c2ZfYXBpX3VybBgQIAEoCUgPiAEBQgYKBF91aWRCDwoNX2xv",
            "Z2luX2RvbWFpbkIPCg1fZGlyZWN0b3JfdXJsQhMKEV9wb3Nfc25pcHBldHNf",
            "dXJsQhMKEV93ZWJfc25pcHBldHNfdXJsQhEKD19teV9yZXdhcmRzX3VybEIP",
            "Cg1fZ3JpZF9hcGlfdXJsQhkKF19sb3lhbHR5X2VuZ2luZV9hcGlfdXJsQhwK",
            "Gl9lbmdhZ2VtZW50X2VuZ2luZV9hcGlfdXJsQhcKFV9vcmRlcl9lbmdpbmVf",
            "YXBpX3VybEIjCiFfc2VydmljZV9wcm92aWRlcl9nYXRld2F5X2FwaV91cmxC",
            "FwoVX3dlYl9zbmlwcGV0c19hcGlfdXJsQhIKEF9wYXltZW50X2FwaV91cmxC",
            "EgoQX2xvZ2dpbmdfYXBpX3VybEITChFfZGlyZWN0b3JfYXBpX3VybEIOCgxf",
            "dnNmX2FwaV91cmxCGaoCFmJMb3lhbC5FbnRpdGllcy5Qcm90b3NiBnByb3Rv",
            "Mw=="));
      // Links the decoded bytes against the Timestamp, Struct and two project descriptors. It
      // binds the message to ServiceUrls with sixteen property names, and lists the same names
      // again as oneofs, one per property.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.StructReflection.Descriptor, global::lorlaVel.Entities.VsfGlobalEnumsReflection.Descriptor, global::lorlaVel.Entities.LorlaVelTypesReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::lorlaVel.Entities.Protos.ServiceUrls), global::lorlaVel.Entities.Protos.ServiceUrls.Parser, new[]{ "Uid", "LoginDomain", "DirectorUrl", "PosSnippetsUrl", "WebSnippetsUrl", "MyRewardsUrl", "GridApiUrl", "LoyaltyEngineApiUrl", "EngagementEngineApiUrl", "OrderEngineApiUrl", "ServiceProviderGatewayApiUrl", "WebSnippetsApiUrl", "PaymentApiUrl", "LoggingApiUrl", "DirectorApiUrl", "VsfApiUrl" }, new[]{ "Uid", "LoginDomain", "DirectorUrl", "PosSnippetsUrl", "WebSnippetsUrl", "MyRewardsUrl", "GridApiUrl", "LoyaltyEngineApiUrl", "EngagementEngineApiUrl", "OrderEngineApiUrl", "ServiceProviderGatewayApiUrl", "WebSnippetsApiUrl", "PaymentApiUrl", "LoggingApiUrl", "DirectorApiUrl", "VsfApiUrl" }, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
