namespace lorlaVel.Entities
{
    /// <summary>
    /// Barcode symbology of a wallet pass.
    /// </summary>
    public enum BarcodeFormat
    {
        QR = 0
    }
}
