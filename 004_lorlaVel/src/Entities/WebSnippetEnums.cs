/*
 * Web snippet settings enums, as declared in VsfGlobalEnumsReflection's descriptor.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	/// <summary>
	/// OriginalName gives the protobuf enum value name that each member maps to. The numbers are
	/// the values sent on the wire, so renumbering a member changes what existing messages decode
	/// to.
	/// </summary>
	public enum WebSnippetLoginType
	{
		/// <summary>
		/// Undefined is zero, the protobuf default, so a message that never sets the login type
		/// reads as Undefined.
		/// </summary>
		[OriginalName("WebSnippetLoginType_Undefined")] Undefined = 0,
		[OriginalName("WebSnippetLoginType_NotRequired")] NotRequired = 1,
		[OriginalName("WebSnippetLoginType_ConfiguredUrl")] ConfiguredUrl = 2,
		[OriginalName("WebSnippetLoginType_ConfiguredSnippet")] ConfiguredSnippet = 3,
		[OriginalName("WebSnippetLoginType_ExternalQueryUrl")] ExternalQueryUrl = 4,
		[OriginalName("WebSnippetLoginType_ExternalQuerySnippet")] ExternalQuerySnippet = 5,
		[OriginalName("WebSnippetLoginType_ExternalElementUrl")] ExternalElementUrl = 6,
		[OriginalName("WebSnippetLoginType_ExternalElementSnippet")] ExternalElementSnippet = 7
	}

	public enum WebSnippetLoyaltyNameDisplay
	{
		/// <summary>
		/// None is zero, so an unset field shows no loyalty name.
		/// </summary>
		[OriginalName("WebSnippetLoyaltyNameDisplay_None")] None = 0,
		[OriginalName("WebSnippetLoyaltyNameDisplay_FirstOnly")] FirstOnly = 1,
		[OriginalName("WebSnippetLoyaltyNameDisplay_FirstAndLast")] FirstAndLast = 2
	}

	public enum WebSnippetLoyaltyResolutionField
	{
		/// <summary>
		/// Email is zero, so a message that leaves this field unset resolves the loyalty member by
		/// email.
		/// </summary>
		[OriginalName("WebSnippetLoyaltyResolutionField_Email")] Email = 0,
		[OriginalName("WebSnippetLoyaltyResolutionField_MobilePhone")] MobilePhone = 1,
		[OriginalName("WebSnippetLoyaltyResolutionField_Code")] Code = 2
	}

	public enum WebSnippetProductPreferenceType
	{
		/// <summary>
		/// Default is zero; Append and Replace are the values a message must set explicitly.
		/// </summary>
		[OriginalName("WebSnippetProductPreferenceType_Default")] Default = 0,
		[OriginalName("WebSnippetProductPreferenceType_Append")] Append = 1,
		[OriginalName("WebSnippetProductPreferenceType_Replace")] Replace = 2
	}

	public enum WebSnippetPurchaseHistoryDisplay
	{
		/// <summary>
		/// AllSales is the zero default, used when the message leaves the field unset.
		/// </summary>
		[OriginalName("WebSnippetPurchaseHistoryDisplay_AllSales")] AllSales = 0,
		[OriginalName("WebSnippetPurchaseHistoryDisplay_Orders")] Orders = 1
	}

	public enum WebSnippetPurchaseHistoryScope
	{
		/// <summary>
		/// All is the zero default; Brand and Store narrow the history only when set.
		/// </summary>
		[OriginalName("WebSnippetPurchaseHistoryScope_All")] All = 0,
		[OriginalName("WebSnippetPurchaseHistoryScope_Brand")] Brand = 1,
		[OriginalName("WebSnippetPurchaseHistoryScope_Store")] Store = 2
	}

	public enum WebSnippetTheme
	{
		/// <summary>
		/// Default is zero, so MaterialUI applies only when a message sets it.
		/// </summary>
		[OriginalName("WebSnippetTheme_Default")] Default = 0,
		[OriginalName("WebSnippetTheme_MaterialUI")] MaterialUI = 1
	}
}
