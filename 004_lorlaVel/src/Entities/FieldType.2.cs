/*
 * Data types a field can hold, each tied to a FieldType_ protobuf name. Values are grouped with
 * gaps: scalars 1 to 11, list kinds 15 to 17, Guid and Long at 20 and 21, Entity and Object at 30
 * and 31, ResourceType and Element at 40 and 41.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;

public enum FieldType
{
    [OriginalName("FieldType_Unspecified")]
    Unspecified = 0,

    [OriginalName("FieldType_Int")]
    Int = 1,

    [OriginalName("FieldType_String")]
    String = 2,

    [OriginalName("FieldType_Decimal")]
    Decimal = 3,

    [OriginalName("FieldType_Money")]
    Money = 4,

    [OriginalName("FieldType_Date")]
    Date = 5,

    [OriginalName("FieldType_Time")]
    Time = 6,

    [OriginalName("FieldType_DateTime")]
    DateTime = 7,

    [OriginalName("FieldType_Bool")]
    Bool = 8,

    [OriginalName("FieldType_Byte")]
    Byte = 9,

    [OriginalName("FieldType_Blob")]
    Blob = 10,

    [OriginalName("FieldType_Enum")]
    Enum = 11,

    /// <summary>
    /// Values 12 through 14 are unassigned, so List starts a new block at 15.
    /// </summary>
    [OriginalName("FieldType_List")]
    List = 15,

    [OriginalName("FieldType_ValidatedList")]
    ValidatedList = 16,

    [OriginalName("FieldType_MultiSelectValidatedList")]
    MultiSelectValidatedList = 17,

    [OriginalName("FieldType_Guid")]
    Guid = 20,

    [OriginalName("FieldType_Long")]
    Long = 21,

    [OriginalName("FieldType_Entity")]
    Entity = 30,

    [OriginalName("FieldType_Object")]
    Object = 31,

    [OriginalName("FieldType_ResourceType")]
    ResourceType = 40,

    [OriginalName("FieldType_Element")]
    Element = 41
}
