using System;
using lorlaVel.Entities.ModelFramework;

namespace lorlaVel.Entities.Loyalty
{
    /// <summary>
    /// Wallet pass settings: common styling plus Apple and Google parts. Every section is created
    /// on construction, so none start null.
    /// </summary>
    public sealed class WalletProfile : IReferenceEntity
    {
        /// <summary>
        /// Schema version of this settings layout, defaulting to "1.0".
        /// </summary>
        public string SchemaVersion { get; set; } = "1.0";

        public Guid Uid { get; set; }
        public string Code { get; set; }
        public bool IsDefault { get; set; }

        public CommonSection Common { get; set; } = new();
        public AppleSection Apple { get; set; } = new();
        public GoogleSection Google { get; set; } = new();
    }

    #region Shared (enforced across all platforms)
    public sealed class CommonSection
    {
        /// <summary>
        /// Brand starts null; the other common parts start with defaults.
        /// </summary>
        public string Brand { get; set; } = null;
        public Colors Colors { get; set; } = new();
        public BarcodeDefinition Barcode { get; set; } = new();
        public Links Links { get; set; } = new();
    }

    public sealed class Colors
    {
        /// <summary>
        /// Foreground and background both default to white, so text is unreadable until one is
        /// changed.
        /// </summary>
        public string Foreground { get; set; } = "#FFFFFF";
        public string Background { get; set; } = "#FFFFFF";
        public string Label { get; set; } = "#333333";
    }

    public sealed class BarcodeDefinition
    {
        /// <summary>
        /// QR code with UTF-8 text unless set otherwise.
        /// </summary>
        public BarcodeFormat Format { get; set; } = BarcodeFormat.QR;
        public string Encoding { get; set; } = "UTF-8";
    }

    public sealed class Links
    {
        public string TermsUrl { get; set; }
        public string SupportUrl { get; set; }
        public string PrivacyUrl { get; set; }
    }
    #endregion

    #region Apple-specific
    public sealed class AppleSection
    {
        public AppleImages Images { get; set; } = new();

        /// <summary>
        /// Determines whether or not the user can add the pass from within the Wallet app.
        /// If the user does not intend sharing the pass, the sharing option can be turned off.
        /// If AllowSharing is set to false, other sharing restrictions will not apply.
        /// </summary>
        /// <see href="https://developer.apple.com/documentation/walletpasses/displaying-richly-formatted-pass-information"/>
        public bool AllowSharing { get; set; } = false;
    }

    public sealed class AppleImages
    {
        public string Icon { get; set; }
        public string Icon2x { get; set; }
        public string Logo { get; set; }
        public string Thumbnail { get; set; }
        public string Footer { get; set; }
        public string Strip { get; set; }
        public string Background { get; set; }
    }
    #endregion

    #region Google-specific
    public sealed class GoogleSection
    {
        /// <summary>
        /// The issuer name for the Loyalty pass. Set to the display name of your lorlaVel instance.
        /// </summary>
        public string IssuerName { get; set; }
        /// <summary>
        /// The name of the program issuing the pass.
        /// This is separate from the issuerName and shown near the barcode as "Powered by X".
        /// Helps make it clear your brand is issuing the pass while the company providing the platform remains visible in a secondary area.
        /// </summary>
        /// <see href="https://developer.android.com/wallet/reference/rest/v1/loyaltyclass"/>
        public string ProviderName { get; set; }
        /// <summary>
        /// The headline shown prominently on the pass (ex. "Buy 5 Get 1 Free").
        /// </summary>
        public string OfferTitle { get; set; }
        /// <summary>
        /// Image locations used on Google passes; both start null.
        /// </summary>
        public GoogleImages Images { get; set; } = new();

        /// <summary>
        /// Configures passes that can be used with NFC-enabled devices to automatically identify account holders at NFC terminals.
        /// Enables segmented security by allowing the key set and credential encoding to be unique per Model Class.
        /// This also allows for per Pass Object rotation of Terminal identity through class.securityTokens.
        /// </summary>
        public bool SmartTapEnabled { get; set; } = false;
    }

    public sealed class GoogleImages
    {
        public string LogoUri { get; set; }
        public string HeroUri { get; set; }
    }
    #endregion
}
