/*
 * Credential form a provider uses: none at 0, username and password, or security key.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;
public enum ProviderCredentialType
{

	[OriginalName("ProviderCredentialType_None")]
	None = 0,

	[OriginalName("ProviderCredentialType_UsernamePassword")]
	UsernamePassword = 1,

	[OriginalName("ProviderCredentialType_SecurityKey")]
	SecurityKey = 2
}
