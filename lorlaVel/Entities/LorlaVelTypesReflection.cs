/*
 * Holds the protobuf file descriptor for LorlaVelTypes.proto, which the static constructor builds
 * once from embedded base64 descriptor bytes. The descriptor depends on the Timestamp, Struct and
 * QuavazoGlobalEnumsReflection descriptors. It binds six enum types and one message type,
 * ExpandableEntityBase, whose one mapped property is CustomFields. Callers reach it through
 * Descriptor, and the static constructor finishes before that first read, so a read never returns
 * it unset.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace lorlaVel.Entities {

  /// <summary>Holder for reflection information generated from LorlaVelTypes.proto</summary>
  public static class LorlaVelTypesReflection {
    #region Descriptor
    /// <summary>File descriptor for LorlaVelTypes.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the descriptor the static constructor stored; with no setter, it stays fixed for
      // the life of the process.
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once, before first use of the class; a failure here, such as bad descriptor bytes,
    /// surfaces as TypeInitializationException on every later access.
    /// </summary>
    static LorlaVelTypesReflection() {
      // The pieces are concatenated before decoding, so the break points between them carry no
      // meaning; only the joined text must be valid base64.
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
      // Passing the dependency descriptors forces their own classes to initialize first. The six
      // enum types and the ExpandableEntityBase entry are matched by position to the descriptor's
      // enums and messages, and the entry brings its parser and the CLR property name CustomFields
      // for its one field; reordering either list would bind the wrong types.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.StructReflection.Descriptor, global::lorlaVel.Entities.QuavazoGlobalEnumsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::lorlaVel.Entities.ServiceType), typeof(global::lorlaVel.Entities.ServiceTypeRole), typeof(global::lorlaVel.Entities.AuditMode), typeof(global::lorlaVel.Entities.ActorType), typeof(global::lorlaVel.Entities.UserType), typeof(global::lorlaVel.Entities.SegmentType), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::lorlaVel.Entities.ExpandableEntityBase), global::lorlaVel.Entities.ExpandableEntityBase.Parser, new[]{ "CustomFields" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
