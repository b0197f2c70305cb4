using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;

/// <summary>
/// How a cart-level charge (shipping, fee, tax) is fanned out at commit time.
/// Stored as an int alongside the charge; default <see cref="Native"/> preserves centralized allocation.
/// </summary>
public enum ChargeAllocationBehavior
{
    /// <summary>Not specified — fall back to Native.</summary>
    [OriginalName("ChargeAllocationBehavior_Undefined")]
    Undefined = 0,

    /// <summary>
    /// Centralized allocation (default). lorlaVel decomposes the charge across non-flat-rated
    /// sku lines pro-rata at commit time (today's behavior, preserved).
    /// </summary>
    [OriginalName("ChargeAllocationBehavior_Native")]
    Native = 1,

    /// <summary>
    /// Renders the charge as an extra line on the backing cart sku (cost-center / revenue-center
    /// lines), levying tax through that revenue center. No pro-rata decomposition.
    /// </summary>
    [OriginalName("ChargeAllocationBehavior_Line")]
    Line = 2,

    /// <summary>
    /// Posts directly to the explicitly selected backing account (a revenue-center receiver
    /// account, e.g. Shipping Charge Rev Ctr) at the full charge amount, levying tax through
    /// that revenue center. No pro-rata decomposition.
    /// </summary>
    [OriginalName("ChargeAllocationBehavior_Account")]
    Account = 3,

    /// <summary>
    /// Single-record line: the charge renders as an extra line on the cart IS the backing
    /// product and levies via that product's revenue-center tax link — no charge-to-product
    /// struct, no native double-up, decomposition suppressed. Like <see cref="Account"/> plus
    /// destination-side tax levying. Native remains the default.
    /// </summary>
    [OriginalName("ChargeAllocationBehavior_AsProduct")]
    AsProduct = 4,
}
