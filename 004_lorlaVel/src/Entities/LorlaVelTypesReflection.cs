/*
 * Builds the protobuf file descriptor for LorlaVelTypes.proto once, in the static constructor,
 * from an embedded base64 blob. It links that descriptor to the Timestamp, Struct and
 * VsfGlobalEnums descriptors it depends on. Its CLR type info maps six generated enums and the
 * ExpandableEntityBase message, whose one mapped property, CustomFields, drives reflection-based
 * parsing and serialization.
 */
#region Designer generated code
using pbr = global::Google.Protobuf.Reflection;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;
namespace lorlaVel.Entities {

  /// <summary>Holder for reflection information generated from LorlaVelTypes.proto</summary>
  public static class LorlaVelTypesReflection {

    #region Descriptor
    /// <summary>File descriptor for LorlaVelTypes.proto</summary>
    public static FileDescriptor Descriptor {
      // Reading this runs the static constructor first, so callers only ever see the fully built
      // descriptor.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor and not changed afterwards.
    /// </summary>
    private static FileDescriptor descriptor;

    /// <summary>
    /// Runs once before first access; if decoding or building throws, every later access to this
    /// type fails with TypeInitializationException.
    /// </summary>
    static LorlaVelTypesReflection() {
      // The concatenated pieces form one base64 string; Convert.FromBase64String throws
      // FormatException if it is malformed.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChFiTG95YWxUeXBlcy5wcm90bxIPYkxveWFsLkVudGl0aWVzGh9nb29nbGUv",
            "cHJvdG9idWYvdGltZXN0YW1wLnByb3RvGhxnb29nbGUvcHJvdG9idWYvc3Ry",
            "dWN0LnByb3RvGhRWc2ZHbG9iYWxFbnVtcy5wcm90byKzAQoURXhwYW5kYWJs",
            "ZUVudGl0eUJhc2USTgoNY3VzdG9tX2ZpZWxkcxgBIAMoCzI3LmJMb3lhbC5F",
            "bnRpdGllcy5FeHBhbmRhYmxlRW50aXR5QmFzZS5DdXN0b21GaWVsZHNFbnRy",
            "eRpLChFDdXN0b21GaWVsZHNFbnRyeRILCgNrZXkYASABKAkSJQoFdmFsdWUY",
            "AiABKAsyFi5nb29nbGUucHJvdG9idWYuVmFsdWU6AjgBKt4CCgtTZXJ2aWNl",
            "VHlwZRIYChRTZXJ2aWNlVHlwZVVuZGVmaW5lZBAAEgoKBkRvbWFpbhABEgwK",
            "CERpcmVjdG9yEAISEQoNTG95YWx0eUVuZ2luZRADEhQKEEVuZ2FnZW1lbnRF",
            "bmdpbmUQBBIICgRHcmlkEAUSDwoLUG9zU25pcHBldHMQBhITCg9NeU1vYmls",
            "ZUxveWFsdHkQBxIPCgtPcmRlckVuZ2luZRAIEhkKFVNlcnZpY2VDb250cm9s",
            "TWFuYWdlchAJEg8KC1dlYlNuaXBwZXRzEAoSFgoSSW50ZXJzZXJ2aWNlQnJv",
            "a2VyEAsSGgoWU2VydmljZVByb3ZpZGVyR2F0ZXdheRAUEgcKA0FjZRAVEgcK",
            "A1ZTRhAbEgoKBkN1c3RvbRBkEhQKD1NlcnZpY2VQcm92aWRlchDIARILCgZQ",
            "bHVnaW4QyQESEAoLQXBwbGljYXRpb24QrAIqfQoPU2VydmljZVR5cGVSb2xl",
            "EhwKGFNlcnZpY2VUeXBlUm9sZVVuZGVmaW5lZBAAEg4KCldvcmtlclJvbGUQ",
            "ARILCgdXZWJSb2xlEAISDgoKQ29uc29sZUFwcBADEhIKDlNlcnZpY2VNb25p",
            "dG9yEAQSCwoHVGVzdEFwcBAFKjoKCUF1ZGl0TW9kZRIHCgNPZmYQABILCgdT",
            "dW1tYXJ5EAESDQoJUmVkYWN0UGlpEAISCAoERnVsbBADKosBCglBY3RvclR5",
            "cGUSDwoLVW5zcGVjaWZpZWQQABIMCghDdXN0b21lchABEhEKDUNoaWxkQ3Vz",
            "dG9tZXIQAhIUChBSZWZlcnJhbEN1c3RvbWVyEAMSEwoPU3BvbnNvckN1c3Rv",
            "bWVyEAQSCAoEVXNlchAFEgsKB1BhcnRuZXIQBhIKCgZTeXN0ZW0QFCoxCghV",
            "c2VyVHlwZRIMCghTdGFuZGFyZBAAEgcKA1BybxABEg4KCkVudGVycHJpc2UQ",
            "AipRCgtTZWdtZW50VHlwZRIKCgZTdGF0aWMQABIKCgZPcHRfSW4QARILCgdE",
            "eW5hbWljEAISEAoMU3Vic2NyaXB0aW9uEAMSCwoHUHJvZ3JhbRAEQhKqAg9i",
            "TG95YWwuRW50aXRpZXNiBnByb3RvMw=="));
      // FromGeneratedCode pairs dependencies, enums and messages with the serialized declarations
      // by position, so their order matters; the null means no extensions, and the single null
      // nested entry marks one nested message without a generated CLR class.
      descriptor = FileDescriptor.FromGeneratedCode(descriptorData,
          new FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.StructReflection.Descriptor, global::lorlaVel.Entities.VsfGlobalEnumsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::lorlaVel.Entities.ServiceType), typeof(global::lorlaVel.Entities.ServiceTypeRole), typeof(global::lorlaVel.Entities.AuditMode), typeof(global::lorlaVel.Entities.ActorType), typeof(global::lorlaVel.Entities.UserType), typeof(global::lorlaVel.Entities.SegmentType), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::lorlaVel.Entities.ExpandableEntityBase), global::lorlaVel.Entities.ExpandableEntityBase.Parser, new[]{ "CustomFields" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, })
          }));
    }
    #endregion
  }
}
#endregion Designer generated code
