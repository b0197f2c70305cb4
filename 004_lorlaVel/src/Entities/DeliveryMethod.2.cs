using System;
using System.Linq;

namespace lorlaVel.Entities
{
    /// <summary>
    /// Maps delivery channels to their fixed database Guids and back.
    /// </summary>
    public class DeliveryMethod
    {
        /// <summary>
        /// Uid for the Snippet Delivery Method
        /// </summary>
        public static readonly Guid SnippetDeliveryMethodUid = new Guid("ECE5FBBC-5D7B-4303-A082-B3834E07995F");

        /// <summary>
        /// Uid for the Dashboard Delivery Method
        /// </summary>
        public static readonly Guid DashboardDeliveryMethodUid = new Guid("8BBB2A46-4C47-4304-9893-E9A255496173");

        /// <summary>
        /// Uid for the Email Delivery Method
        /// </summary>
        public static readonly Guid EmailDeliveryMethodUid = new Guid("1B5F4044-42D7-47C3-B1AD-E2A3682ACAB5");

        /// <summary>
        /// Uid for the Text (SMS) Delivery Method
        /// </summary>
        public static readonly Guid TextDeliveryMethodUid = new Guid("B93A8EF2-3B14-4DF4-B123-1EE3D14BDB15");

        /// <summary>
        /// Uid for the MMS Delivery Method
        /// </summary>
        public static readonly Guid MMSDeliveryMethodUid = new Guid("2FF881E3-E91C-4A5C-BE4D-FAE085D4C4E5");

        /// <summary>
        /// Uid for the Push Notification Delivery Method
        /// </summary>
        public static readonly Guid PushNotificationDeliveryMethodUid = new Guid("37A3AF92-03E0-4CAE-9C5E-ACBA214B1F7F");

        /// <summary>
        /// Concise sugar-coated DeliveryMethod Types
        /// </summary>
        public enum DeliveryMethodType
        {
            Snippet,
            Dashboard,
            Email,
            Text,
            MMS
        }

        /// <summary>
        /// Convert a Guid from the DeliveryMethod database table into our enumerated DeliveryMethodType 
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public static DeliveryMethodType DeliveryMethodTypeFromUid(Guid uid)
        {
            if (uid == SnippetDeliveryMethodUid)
                return DeliveryMethodType.Snippet;
            else if (uid == DashboardDeliveryMethodUid)
                return DeliveryMethodType.Dashboard;
            else if (uid == EmailDeliveryMethodUid)
                return DeliveryMethodType.Email;
            else if (uid == TextDeliveryMethodUid)
                return DeliveryMethodType.Text;
            else if (uid == MMSDeliveryMethodUid)
                return DeliveryMethodType.MMS;
            else
                throw new lorlaVelException($"Unable to convert DeliveryMethod Uid: {uid}");
        }

        /// <summary>
        /// Convert from our DeliveryMethodType enum into a Guid that matches the corresponding
        /// records in the DeliveryMethod database table
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Guid DeliveryMethodUidFromType(DeliveryMethodType type)
        {
            switch (type)
            {
                case DeliveryMethodType.Snippet:
                    return SnippetDeliveryMethodUid;
                case DeliveryMethodType.Dashboard:
                    return DashboardDeliveryMethodUid;
                case DeliveryMethodType.Email:
                    return EmailDeliveryMethodUid;
                case DeliveryMethodType.Text:
                    return TextDeliveryMethodUid;
                case DeliveryMethodType.MMS:
                    return MMSDeliveryMethodUid;
                default:
                    throw new lorlaVelException($"Unable to convert DeliveryMethod Type: {type}");
            }
        }
    }
}
