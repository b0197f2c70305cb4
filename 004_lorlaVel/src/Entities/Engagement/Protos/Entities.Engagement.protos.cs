#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace lorlaVel.Entities.Engagement.Protos {

  #region Reflection
  /// <summary>
  /// The first access to Descriptor runs the static constructor, so the descriptor is built before
  /// any caller can read it.
  /// </summary>
  public static class LorlaVelEngagementReflection {

    #region Descriptor
    /// <summary>
    /// Set once in the static constructor and never reassigned afterwards.
    /// </summary>
    private static pbr::FileDescriptor descriptor;
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    static LorlaVelEngagementReflection() {
      // The Base64 text is split into chunks that are joined before decoding; malformed text makes
      // FromBase64String throw, which surfaces as a TypeInitializationException on first use.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChZiTG95YWxFbmdhZ2VtZW50LnByb3RvEhliTG95YWwuRW50aXRpZXMuQ3Vz",
            "dG9tZXJzGh9nb29nbGUvcHJvdG9idWYvdGltZXN0YW1wLnByb3RvGhxnb29n",
            "bGUvcHJvdG9idWYvc3RydWN0LnByb3RvGhRWc2ZHbG9iYWxFbnVtcy5wcm90",
            "bxoRYkxveWFsVHlwZXMucHJvdG8aFWJMb3lhbEN1c3RvbWVycy5wcm90byKX",
            "BQoPRW5nYWdlbWVudEV2ZW50EhIKCmV2ZW50X3R5cGUYASABKAkSDwoHdmVy",
            "c2lvbhgCIAEoBRIQCgN1aWQYAyABKAxIAIgBARIYCgtleHRlcm5hbF9pZBgE",
            "IAEoCUgBiAEBEjAKB2NyZWF0ZWQYBSABKAsyGi5nb29nbGUucHJvdG9idWYu",
            "VGltZXN0YW1wSAKIAQESGgoNY3JlYXRlZF9sb2NhbBgGIAEoCUgDiAEBEkEK",
            "CGN1c3RvbWVyGAcgASgLMiouYkxveWFsLkVudGl0aWVzLkN1c3RvbWVycy5D",
            "dXN0b21lclN1bW1hcnlIBIgBARIVCghjYXJ0X3VpZBgIIAEoDEgFiAEBEhcK",
            "CmRldmljZV91aWQYCSABKAxIBogBARIXCgpzdG9yZV9jb2RlGAogASgJSAeI",
            "AQESGAoLZGV2aWNlX2NvZGUYCyABKAlICIgBARIZCgxjaGFubmVsX2NvZGUY",
            "DCABKAlICYgBARIZCgxjYXNoaWVyX2NvZGUYDSABKAlICogBARIbCg5zYWxl",
            "c19yZXBfY29kZRgOIAEoCUgLiAEBEjkKCmV4cGFuZGFibGUYWiABKAsyJS5i",
            "TG95YWwuRW50aXRpZXMuRXhwYW5kYWJsZUVudGl0eUJhc2VCBgoEX3VpZEIO",
            "CgxfZXh0ZXJuYWxfaWRCCgoIX2NyZWF0ZWRCEAoOX2NyZWF0ZWRfbG9jYWxC",
            "CwoJX2N1c3RvbWVyQgsKCV9jYXJ0X3VpZEINCgtfZGV2aWNlX3VpZEINCgtf",
            "c3RvcmVfY29kZUIOCgxfZGV2aWNlX2NvZGVCDwoNX2NoYW5uZWxfY29kZUIP",
            "Cg1fY2FzaGllcl9jb2RlQhEKD19zYWxlc19yZXBfY29kZUIkqgIhYkxveWFs",
            "LkVudGl0aWVzLkVuZ2FnZW1lbnQuUHJvdG9zYgZwcm90bzM="));
      // Reading each imported file's Descriptor runs their own initializers first. The type info
      // binds EngagementEvent to its parser, fifteen property names in field order, and twelve
      // oneof names, one for each field that tracks presence separately.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.StructReflection.Descriptor, global::VsfGlobalEnumsReflection.Descriptor, global::LorlaVelTypesReflection.Descriptor, global::lorlaVel.Entities.Customers.Protos.LorlaVelCustomersReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::lorlaVel.Entities.Engagement.Protos.EngagementEvent), global::lorlaVel.Entities.Engagement.Protos.EngagementEvent.Parser, new[]{ "EventType", "Version", "Uid", "ExternalId", "Created", "CreatedLocal", "Customer", "CartUid", "DeviceUid", "StoreCode", "DeviceCode", "ChannelCode", "CashierCode", "SalesRepCode", "Expandable" }, new[]{ "Uid", "ExternalId", "Created", "CreatedLocal", "Customer", "CartUid", "DeviceUid", "StoreCode", "DeviceCode", "ChannelCode", "CashierCode", "SalesRepCode" }, null, null, null)
          }));
    }
    #endregion
  }
  #endregion
}

#endregion Designer generated code
