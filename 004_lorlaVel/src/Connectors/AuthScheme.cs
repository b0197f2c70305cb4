namespace lorlaVel.Connectors;

/// <summary>
/// Hint for how a consumer should collect the credentials blob (the value stored in
/// @ConnectorKeys.Credentials AT). Every scheme serializes to a string the Data tier
/// stores opaquely. This is framework plumbing only — consumers may ignore the hint or
/// implement their own scheme; the enum exists so the connector framework knows which
/// shape to expect.
/// </summary>
public enum AuthScheme
{
    /// <summary>No credentials required. Credentials AT should be null/empty.</summary>
    None = 0,

    /// <summary>Single API key. Blob may be a bare key string or a small JSON object; the consumer interprets it.</summary>
    ApiKey = 1,

    /// <summary>Username + password. Blob: {"Username":"…","Password":"…"}.</summary>
    Basic = 2,

    /// <summary>OAuth 2.0 client credentials. Blob: {"AuthUrl":"…","ClientId":"…","ClientSecret":"…"}.</summary>
    OAuthClientCredentials = 3,
}
