/*
 * Holds fixed Guid identifiers for kinds of service integration, and a ServiceProviderType entity
 * that adds a Name to lorlaVelReferenceEntity.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace lorlaVel.Entities
{
  /// <summary>
  /// Each Guid is parsed once from its string when the class is first used, and parsing ignores
  /// letter case. All nineteen values are distinct, so a Guid matches at most one field.
  /// </summary>
  public static class ServiceIntegrationTypeUids
  {
    /// <summary>
    /// The blank lines split the fields into groups; this first group holds four connector kinds.
    /// </summary>
    public static Guid DataSyncConnector = new Guid("5295E237-A2E7-4919-BEC1-FAC342DAAB60");
    public static Guid lorlaVelImportToolConnector = new Guid("1C6D4F7E-E0C3-4EA3-A33A-0D5265385F8F");
    public static Guid RealtimeDeviceConnector = new Guid("A1DFA240-099A-4D7B-8D83-012494D2ECBD");
    public static Guid CustomBackofficeConnector = new Guid("1C0B4504-D2B0-4BAC-B617-3FAAF85BEF50");

    /// <summary>
    /// Going by the names, this group holds a connector, payment processors, and shipping, tax,
    /// address and age checks.
    /// </summary>
    public static Guid LSRetailConnector = new Guid("BFB3A822-486F-4F91-84CA-E7656720159E");
    public static Guid CreditCardProcessor = new Guid("EA2D6F42-B576-4E0F-9386-29414551B58D");
    public static Guid ACHProcessor = new Guid("2FDD8F0C-9916-422D-ACA3-34E81EA55105");
    public static Guid GiftCardProcessor = new Guid("0575EF67-07A0-45E2-9828-5D62F54ED462");
    public static Guid ShippingCompliance = new Guid("3718F75C-CDEC-4086-92A6-3A47F33FE31F");
    public static Guid TaxCalculator = new Guid("037A5E3B-E801-48EF-B666-95CE4F388107");
    public static Guid AddressValidation = new Guid("0E569A66-5709-4490-B8EF-FEF6C6834756");
    public static Guid AgeVerification = new Guid("BFC7EF54-F1FD-4A64-B04E-1D33DD4AA494");

    public static Guid TaxSchedule = new Guid("73FAC56E-6514-43C2-A52A-5ADE06AAD35E");
    public static Guid ShippingRates = new Guid("ED8FB67B-DDDF-4A52-9B89-79DD65CFD35D");
    public static Guid ShippingFulfillment = new Guid("6138E7B0-808D-44DB-92DD-EE46B8C3B48C");

    /// <summary>
    /// Message channels.
    /// </summary>
    public static Guid EmailProvider = new Guid("0C38F0B0-8D68-4178-9C81-3095AC2A1C02");
    public static Guid TextProvider = new Guid("09C07B0A-1F8F-4EE6-BC27-DE58D8616CB8");

    public static Guid LoyaltyConsortium = new Guid("4CFF8A4A-BBC6-4B49-86BC-C7A4C5BE3380");

    public static Guid SupplementalFees = new Guid("1FF809E8-0D29-4E6D-A468-CFBC52E96202");
  }
  /// <summary>
  /// Adds only Name; any other members come from lorlaVelReferenceEntity.
  /// </summary>
  public class ServiceProviderType : lorlaVelReferenceEntity
  {
    /// <summary>
    /// Has no validation attribute, so null or empty names pass here.
    /// </summary>
    public string Name { get; set; }
  }
}
