#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;
namespace lorlaVel.Entities.Customers.Protos {

  /// <summary>Holder for reflection information generated from lorlaVelCustomers.proto</summary>
  public static class LorlaVelCustomersReflection {

    #region Descriptor
    /// <summary>File descriptor for lorlaVelCustomers.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the instance built in the static constructor, so every caller shares one
      // descriptor object.
      get { return descriptor; }
    }
    /// <summary>
    /// Set only by the static constructor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Generated from lorlaVelCustomers.proto. Regenerate this file from the .proto rather than
    /// editing it by hand, because the encoded descriptor below must match the CustomerSummary
    /// message class exactly.
    /// </summary>
    static LorlaVelCustomersReflection() {
      // The serialized descriptor is stored as base64 split into string pieces and joined before
      // decoding; the pieces must stay byte-for-byte intact, since any change alters the decoded
      // descriptor.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChViTG95YWxDdXN0b21lcnMucHJvdG8SGWJMb3lhbC5FbnRpdGllcy5DdXN0",
            "b21lcnMaH2dvb2dsZS9wcm90b2J1Zi90aW1lc3RhbXAucHJvdG8aHGdvb2ds",
            "ZS9wcm90b2J1Zi9zdHJ1Y3QucHJvdG8aFFZzZkdsb2JhbEVudW1zLnByb3Rv",
            "GhFiTG95YWxUeXBlcy5wcm90byK5BQoPQ3VzdG9tZXJTdW1tYXJ5EhAKA3Vp",
            "ZBgBIAEoDEgAiAEBEhgKC2V4dGVybmFsX2lkGAIgASgJSAGIAQESEQoEY29k",
            "ZRgDIAEoCUgCiAEBEhcKCmZpcnN0X25hbWUYBCABKAlIA4gBARIWCglsYXN0",
            "X25hbWUYBSABKAlIBIgBARIZCgxjb21wYW55X25hbWUYBiABKAlIBYgBARIg",
            "ChNsb3lhbHR5X2NhcmRfbnVtYmVyGAcgASgJSAaIAQESGgoNZW1haWxfYWRk",
            "cmVzcxgIIAEoCUgHiAEBEhsKDmVtYWlsX2FkZHJlc3MyGAkgASgJSAiIAQES",
            "GQoMbW9iaWxlX3Bob25lGAogASgJSAmIAQESEwoGcGhvbmUxGAsgASgJSAqI",
            "AQESEwoGcGhvbmUyGAwgASgJSAuIAQESFwoKZmF4X251bWJlchgNIAEoCUgM",
            "iAEBEhwKD3JlZ2lzdGVyZWRfY2FyZBgOIAEoCUgNiAEBEh0KEG1vYmlsZV9k",
            "ZXZpY2VfaWQYDyABKAlIDogBARI6CgpleHBhbmRhYmxlGN4HIAEoCzIlLmJM",
            "b3lhbC5FbnRpdGllcy5FeHBhbmRhYmxlRW50aXR5QmFzZUIGCgRfdWlkQg4K",
            "DF9leHRlcm5hbF9pZEIHCgVfY29kZUINCgtfZmlyc3RfbmFtZUIMCgpfbGFz",
            "dF9uYW1lQg8KDV9jb21wYW55X25hbWVCFgoUX2xveWFsdHlfY2FyZF9udW1i",
            "ZXJCEAoOX2VtYWlsX2FkZHJlc3NCEQoPX2VtYWlsX2FkZHJlc3MyQg8KDV9t",
            "b2JpbGVfcGhvbmVCCQoHX3Bob25lMUIJCgdfcGhvbmUyQg0KC19mYXhfbnVt",
            "YmVyQhIKEF9yZWdpc3RlcmVkX2NhcmRCEwoRX21vYmlsZV9kZXZpY2VfaWRC",
            "I6oCIGJMb3lhbC5FbnRpdGllcy5DdXN0b21lcnMuUHJvdG9zYgZwcm90bzM="));
      // The dependency array lets type references in the encoded file resolve against the
      // Timestamp, Struct and two project descriptors. The first name array pairs the class's
      // sixteen properties with the message fields; the second gives the names of fifteen oneofs,
      // one per field other than Expandable.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.StructReflection.Descriptor, global::lorlaVel.Entities.VsfGlobalEnumsReflection.Descriptor, global::lorlaVel.Entities.LorlaVelTypesReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::lorlaVel.Entities.Customers.Protos.CustomerSummary), global::lorlaVel.Entities.Customers.Protos.CustomerSummary.Parser, new[]{ "Uid", "ExternalId", "Code", "FirstName", "LastName", "CompanyName", "LoyaltyCardNumber", "EmailAddress", "EmailAddress2", "MobilePhone", "Phone1", "Phone2", "FaxNumber", "RegisteredCard", "MobileDeviceId", "Expandable" }, new[]{ "Uid", "ExternalId", "Code", "FirstName", "LastName", "CompanyName", "LoyaltyCardNumber", "EmailAddress", "EmailAddress2", "MobilePhone", "Phone1", "Phone2", "FaxNumber", "RegisteredCard", "MobileDeviceId" }, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
