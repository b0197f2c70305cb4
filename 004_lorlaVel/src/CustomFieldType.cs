/*
 * Lists the kinds of value a custom field can hold, each with a fixed numeric code.
 */
namespace lorlaVel
{
	public enum CustomFieldType {
		Unknown = 0,
		Int = 1,
		String = 2,
		Decimal = 3,
		Money = 4,
		Date = 5,
		Time = 6,
		DateTime = 7, 
		Bool = 8,
		Byte = 9,
		Blob = 10,
		/// <summary>
		/// Codes jump from 10 to 15, so values 11 to 14 name no member.
		/// </summary>
		List = 15,
		ValidatedList = 16,
		MultiSelectValidatedList = 17
	}
}
