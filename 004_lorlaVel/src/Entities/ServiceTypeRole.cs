/*
 * Process roles a service can run as, numbered 0 to 5; wire names drop the type prefix except
 * ServiceTypeRoleUndefined at zero.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	public enum ServiceTypeRole
	{
		[OriginalName("ServiceTypeRoleUndefined")]
		Undefined = 0,
		[OriginalName("WorkerRole")]
		WorkerRole = 1,
		[OriginalName("WebRole")]
		WebRole = 2,
		[OriginalName("ConsoleApp")]
		ConsoleApp = 3,
		[OriginalName("ServiceMonitor")]
		ServiceMonitor = 4,
		[OriginalName("TestApp")]
		TestApp	= 5
	}
}
