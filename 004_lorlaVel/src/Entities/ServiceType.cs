using System.Linq;
using Google.Protobuf.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace lorlaVel.Entities
{
	/// <summary>
	/// An enumeration of service types offered by various lorlaVel deployed components.
	/// </summary>
	public enum ServiceType
	{
		/// <summary>
		/// Undefined Service type. If this is never an intended behavior, this will be used as a default.
		/// </summary>
		[OriginalName("ServiceTypeUndefined")]
		Undefined = 0,

		#region Hosted by Moonraker

		#region Primary lorlaVel Service

		/// <summary>
		/// Represents a legacy domain engagement instance. Should only be hosted by Director servers, and should be considered "Primary replacement."
		/// </summary>
		[OriginalName("Domain")]
		Domain = 1,

		/// <summary>
		/// Represents a Director domain engagement instance. Should always be hosted by Director servers, and should be considered "Primary."
		/// </summary>
		[OriginalName("Director")]
		Director = 2,

		/// <summary>
		/// Represents a eStar domain legacy loyalty instance. Most existing instances probably still use the legacy .NET Framework architecture, though most would
		/// better be moved to Director now.
		/// </summary>
		[OriginalName("LoyaltyEngine")]
		LoyaltyEngine = 3,

		/// <summary>
		/// Represents a legacy domain engagement instance. The EngagementEngine isn't a thing now, though it is possible the replacement (ServiceProvider) will be enleashed before for a while after.
		/// </summary>
		[OriginalName("EngagementEngine")]
		EngagementEngine = 4, 
		#endregion

		#region Other Moonraker Services

		/// <summary>
		/// Represents a Grid data processing instance. Not currently in use, though foundations are included to support further actions.
		/// </summary>
		[OriginalName("Grid")]
		Grid = 5,

		/// <summary>
		/// Represents a POS Snippets instance. Should be used for POS systems with embedded JS calls, implemens static content delivery for common flows
		/// without requiring ongoing query to determine account information.
		/// </summary>
		[OriginalName("PosSnippets")]
		PosSnippets = 6,

		/// <summary>
		/// Represents a MyMobileLoyalty instance. Should never be used with a Director domain (see My Domain instead which has capabilities for Tableau report visualization)	
		/// </summary>
		[OriginalName("MyMobileLoyalty")]
		MyMobileLoyalty = 7,

		/// <summary>
		/// Represents an OrderEngine instance. This is mostly obsoleted by Director and its capabilities, but does contain a goldmine of useful knowledge for stores on how to use it (see also RFPs for many different chains.
		/// </summary>
		[OriginalName("OrderEngine")]
		OrderEngine = 8,

		/// <summary>
		/// Represents a ServiceControlManager instance. This was created for process control for Director attached services such as the ServiceProviderGateway, SnowShovel, and BlizzardarWorker.
		/// <seealso cref="Ace"/>
		/// </summary>
		[OriginalName("ServiceControlManager")]
		ServiceControlManager = 9,

		/// <summary>
		/// Represents a WebSnippets instance. These are separated from POS snippets mostly for accounting reasons and unique challenges resulting from
		/// existing in the browser. However, WebSnippets have many of the same capabilities for delivering static content based on typical user experiences.
		/// </summary>
		[OriginalName("WebSnippets")]
		WebSnippets = 10,

		/// <summary>
		/// Represents an InterserviceBroker instance. This is used as a framework for connecting unique Director servers across the globe so they can exchange service information.
		/// Currently not in use though may be integrated in the future.
		/// </summary>
		[OriginalName("InterserviceBroker")]
		InterserviceBroker = 11,

		#endregion

		#endregion

		#region Hosted by Snowflake

		#region Primary lorlaVel Service

		/// <summary>
		/// Represents a ServiceProviderGateway instance. This spawns many Ace instances and is responsible for monitoring and spawning faults when they are inactive or
		/// inoperative, and can also do a high speed check of all ServiceProvider source data (not currently in practical use, but the foundation exists).
		/// </summary>
		[OriginalName("ServiceProviderGateway")]
		ServiceProviderGateway = 20,

		/// <summary>
		/// Represents an Ace instance. This is responsible for processing even streams for an individual service endpoint.
		/// </summary>
		[OriginalName("Ace")]
		Ace = 21,
		#endregion

		#region Other Snowflake Services
		/// <summary>
		/// Represents a VSF service instance. This is a legacy process which is similar to Ace in terms of general functionality.
		/// </summary>
		[OriginalName("VSF")]
		Vsf = 27,

		/// <summary>
		/// Represents an Identity general identify service provider. Currently not used. 
		/// </summary>
		[OriginalName("Identity")]
		Identity = 28,
		#endregion

		#endregion

		/// <summary>
		/// Custom provider, used only for development testing.
		/// </summary>
		[OriginalName("Custom")]
		Custom = 100,

		/// <summary>
		/// A generic ServiceProvider. A ServiceProvider is responsible for processing even streams with an external system, providing a level of abstraction for an Ace instance to interface with.
		/// </summary>
		[OriginalName("ServiceProvider")]
		ServiceProvider = 200,

		/// <summary>
		/// A generic Plugin. A plugin is responsible for providing additional services that can be called from a ServiceProvider instance, and implements the logic that is specific to a given entity of service.
		/// </summary>
		[OriginalName("Plugin")]
		Plugin = 201,

		/// <summary>
		/// Represents a general Application (anything, including lorlaVel and non-lorlaVel components). Will be clarified at a later date so care should be taken on how it is used.
		/// </summary>
		[OriginalName("Application")]
		Application = 300
	}

}
