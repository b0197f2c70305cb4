using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;

/// <summary>The user-intent surface through which an operation entered the system.</summary>
public enum EntryPoint
{
	/// <summary>
	/// Zero is the unset default; every real entry point is nonzero.
	/// </summary>
	[OriginalName("EntryPoint_Undefined")]
	Undefined = 0,

	/// <summary>Human clicked a button, submitted a form, dragged a widget in the lorlaVel UI.</summary>
	[OriginalName("EntryPoint_Ui")]
	Ui = 1,

	/// <summary>Direct REST or gRPC API call.</summary>
	[OriginalName("EntryPoint_Api")]
	Api = 2,

	/// <summary>Headless CLI tool or script invocation.</summary>
	[OriginalName("EntryPoint_Cli")]
	Cli = 3,

	/// <summary>Prompt-driven AI action via the Model Context Protocol.</summary>
	[OriginalName("EntryPoint_Mcp")]
	Mcp = 4,

	/// <summary>Always-on platform service.</summary>
	[OriginalName("EntryPoint_Ace")]
	Ace = 5,

	/// <summary>Billing or monetization engine action.</summary>
	[OriginalName("EntryPoint_Billing")]
	Billing = 6
}
