/*
 * Defines the credential shapes for reaching an external service: a shared base with an account id
 * and endpoint, plus sealed variants for an API key, a username and password, and OAuth client
 * credentials.
 */
using System;

namespace lorlaVel.Connectors
{
    public abstract class ApplicationCredentials
    {
        /// <summary>
        /// The account identifer provided by the service.
        /// </summary>
        public string AccountId { get; set; }
        public Uri EndpointUrl { get; set; }
    }


    public sealed class ApiKeyCredentials : ApplicationCredentials
    {
        public string ApiKey { get; set; } = null;
    }

    public sealed class BasicAuthCredentials : ApplicationCredentials
    {
        public string Username { get; set; } = null;
        public string Password { get; set; } = null;
    }

    public sealed class OAuthClientCredentials : ApplicationCredentials
    {
        public string TokenUrl { get; set; }
        /// <summary>
        /// Scopes has no initializer, so it stays null until set rather than being an empty array.
        /// </summary>
        public string[] Scopes { get; set; }
        public string ClientId { get; set; } = null;
        public string ClientSecret { get; set; } = null;
    }
}
