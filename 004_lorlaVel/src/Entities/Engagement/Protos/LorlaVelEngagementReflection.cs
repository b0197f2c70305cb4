/*
 * Builds, once per process, the protocol-buffer file descriptor for the engagement message.
 * Serialized descriptor bytes stored as Base64 text are linked with the descriptors of the files
 * they import, then bound to the EngagementEvent message class and its Parser. Protobuf reflection
 * over that message, such as finding a field by name, relies on the Descriptor exposed here.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace lorlaVel.Entities.Engagement.Protos {

/// <summary>
/// Holder for reflection information generated from lorlaVelEngagement.proto
/// </summary>
public static class LorlaVelEngagementReflection {

  #region Descriptor
  /// <summary>File descriptor for lorlaVelEngagement.proto</summary>
  public static pbr::FileDescriptor Descriptor {
    // Touching this property runs the static constructor first, so callers never see the field
    // unset.
    get { return descriptor; }
  }
  private static pbr::FileDescriptor descriptor;

  /// <summary>
  /// The runtime runs a static constructor at most once and makes other threads wait until it
  /// finishes, so the descriptor is built exactly once.
  /// </summary>
  static LorlaVelEngagementReflection() {
    // The Base64 pieces are joined and decoded into the serialized descriptor. Every character
    // matters, because any change alters the bytes that FromGeneratedCode parses.
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "ChZiTG95YWxFbmdhZ2VtZW50LnByb3RvEhliTG95YWwuRW50aXRpZXMuQ3Vz",
          "dG9tZXJzGh9nb29nbGUvcHJvdG9idWYvdGltZXN0YW1wLnByb3RvGhxnb29n",
          "bGUvcHJvdG9idWYvc3RydWN0LnByb3RvGhRWc2ZHbG9iYWxFbnVtcy5wcm90",
          "bxoRYkxveWFsVHlwZXMucHJvdG8aFWJMb3lhbEN1c3RvbWVycy5wcm90byLF",
          "BQoPRW5nYWdlbWVudEV2ZW50EhIKCmV2ZW50X3R5cGUYASABKAkSDwoHdmVy",
          "c2lvbhgCIAEoBRIQCgN1aWQYAyABKAxIAIgBARIYCgtleHRlcm5hbF9pZBgE",
          "IAEoCUgBiAEBEjAKB2NyZWF0ZWQYBSABKAsyGi5nb29nbGUucHJvdG9idWYu",
          "VGltZXN0YW1wSAKIAQESGgoNY3JlYXRlZF9sb2NhbBgGIAEoCUgDiAEBEkEK",
          "CGN1c3RvbWVyGAcgASgLMiouYkxveWFsLkVudGl0aWVzLkN1c3RvbWVycy5D",
          "dXN0b21lclN1bW1hcnlIBIgBARIVCghjYXJ0X3VpZBgIIAEoDEgFiAEBEhcK",
          "CmRldmljZV91aWQYCSABKAxIBogBARIXCgpzdG9yZV9jb2RlGAogASgJSAeI",
          "AQESGAoLZGV2aWNlX2NvZGUYCyABKAlICIgBARIZCgxjaGFubmVsX2NvZGUY",
          "DCABKAlICYgBARIZCgxjYXNoaWVyX2NvZGUYDSABKAlICogBARIbCg5zYWxl",
          "c19yZXBfY29kZRgOIAEoCUgLiAEBEhoKDXN1Ym1pdHRlZF92aWEYDyABKAlI",
          "DIgBARI5CgpleHBhbmRhYmxlGFogASgLMiUuYkxveWFsLkVudGl0aWVzLkV4",
          "cGFuZGFibGVFbnRpdHlCYXNlQgYKBF91aWRCDgoMX2V4dGVybmFsX2lkQgoK",
          "CF9jcmVhdGVkQhAKDl9jcmVhdGVkX2xvY2FsQgsKCV9jdXN0b21lckILCglf",
          "Y2FydF91aWRCDQoLX2RldmljZV91aWRCDQoLX3N0b3JlX2NvZGVCDgoMX2Rl",
          "dmljZV9jb2RlQg8KDV9jaGFubmVsX2NvZGVCDwoNX2Nhc2hpZXJfY29kZUIR",
          "Cg9fc2FsZXNfcmVwX2NvZGVCEAoOX3N1Ym1pdHRlZF92aWFCJKoCIWJMb3lh",
          "bC5FbnRpdGllcy5FbmdhZ2VtZW50LlByb3Rvc2IGcHJvdG8z"));
    // Reading each import's Descriptor initializes that file first, and these must match the
    // imports recorded in the bytes or the build throws. The message info binds the CLR class and
    // Parser and lists its sixteen properties in field order. It then gives thirteen oneof names,
    // one for each field whose presence is tracked; EventType, Version and Expandable have none.
    // InternalEvent and RetryCount on the domain class have no entry here.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.StructReflection.Descriptor, VsfGlobalEnumsReflection.Descriptor, LorlaVelTypesReflection.Descriptor, global::lorlaVel.Entities.Customers.Protos.LorlaVelCustomersReflection.Descriptor, },
        new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::lorlaVel.Entities.Engagement.Protos.EngagementEvent), global::lorlaVel.Entities.Engagement.Protos.EngagementEvent.Parser, new[]{ "EventType", "Version", "Uid", "ExternalId", "Created", "CreatedLocal", "Customer", "CartUid", "DeviceUid", "StoreCode", "DeviceCode", "ChannelCode", "CashierCode", "SalesRepCode", "SubmittedVia", "Expandable" }, new[]{ "Uid", "ExternalId", "Created", "CreatedLocal", "Customer", "CartUid", "DeviceUid", "StoreCode", "DeviceCode", "ChannelCode", "CashierCode", "SalesRepCode", "SubmittedVia" }, null, null, null)
        }));
  }
  #endregion

}

}

#endregion Designer generated code
