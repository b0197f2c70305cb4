/*
 * Gives a device's availability state; Undefined at 0 is the default value of an unset field.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;

public enum DeviceStatus
{
	[OriginalName("DeviceStatus_Undefined")]
	Undefined = 0,

	[OriginalName("DeviceStatus_Ready")]
	Ready = 1,

	[OriginalName("DeviceStatus_Busy")]
	Busy = 2,

	[OriginalName("DeviceStatus_Offline")]
	Offline = 3

}
