namespace lorlaVel.Entities.Engagement
{
    /// <summary>
    /// Provides content data for a text message. Typically this is just an SMS.
    /// </summary>
    public class TextMessageContent : ITextMessageContent
    {
        /// <summary>
        /// Gets or sets the TextContent.
        /// </summary>
        /// <value>The TextContent.</value>
        public string TextContent { get; set; }
        /// <summary>
        /// Gets or sets the TextBrand.
        /// </summary>
        /// <value>The TextBrand.</value>
        public string TextBrand { get; set; }
        /// <summary>
        /// Gets or sets the TextOptOut.
        /// </summary>
        /// <value>The TextOptOut.</value>
        public string TextOptOut { get; set; }
    }
}
