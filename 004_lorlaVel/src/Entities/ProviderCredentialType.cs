using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	/// <summary>Determines what type of credential should be presented when connecting to the provider.</summary>
	public enum ProviderCredentialType
	{
		/// <summary>No credentials are needed</summary>
		[OriginalName("ProviderCredentialType_None")]
		None = 0,

		/// <summary>Username and password credentials should be sent</summary>
		[OriginalName("ProviderCredentialType_UsernamePassword")]
		UsernamePassword = 1,

		/// <summary>A security key or token should be sent</summary>
		[OriginalName("ProviderCredentialType_SecurityKey")]
		SecurityKey = 2,
	}
}
