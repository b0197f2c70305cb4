/*
 * File format for a provider; Csv is 0 and thus the default, and Custom is 10.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;
public enum ProviderFileFormat
{
	[OriginalName("ProviderFileFormat_CSV")]
	Csv = 0,

	[OriginalName("ProviderFileFormat_Tab")]
	Tab = 1,

	[OriginalName("ProviderFileFormat_Excel")]
	Excel = 2,

	[OriginalName("ProviderFileFormat_Custom")]
	Custom = 10
}
