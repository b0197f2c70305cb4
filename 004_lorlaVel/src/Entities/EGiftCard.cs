/*
 * Describes an electronic gift card by amount, image, recipient, sender, message and send date,
 * and groups a list of such cards as line options.
 */
using System.Collections;
using System.Collections.Generic;
using lorlaVel.Entities.Converters;
using Newtonsoft.Json;

namespace lorlaVel.Entities
{
    public class EGiftCard
    {
        public string ImageUrl { get; set; }
        public decimal Amount { get; set; }
        public string RecipientName { get; set; }
        public string RecipientEmail { get; set; }
        public string Message { get; set; }
        public string SenderName { get; set; }
        public string SenderEmail { get; set; }

        public Date SendDate { get; set; }
    }

    public class EGiftCardLineOptions
    {
        
        /// <summary>
        /// No constructor sets this, so it is null until assigned.
        /// </summary>
        public IList<EGiftCard> GiftCards { get; set; }
    }
}
