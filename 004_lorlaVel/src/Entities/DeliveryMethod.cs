/*
 * Maps message delivery methods between the DeliveryMethodType enum and fixed Guid identifiers in
 * both directions, throwing lorlaVelException for any value without a mapping.
 */
using System;


namespace lorlaVel.Entities
{
    public class DeliveryMethod
    {
        /// <summary>
        /// The numeric values are explicit, so reordering members does not change them.
        /// </summary>
        public enum DeliveryMethodType
        {
            Snippet = 0,
            Dashboard = 1,
            Email = 2,
            Text = 3,
            MMS = 4
        }

        /// <summary>
        /// Each identifier is paired with one enum member in both conversion methods below, and the
        /// two methods must be edited together.
        /// </summary>
        public static readonly Guid SnippetDeliveryMethodUid = new Guid("ECE5FBBC-5D7B-4303-A082-B3834E07995F");
        public static readonly Guid DashboardDeliveryMethodUid = new Guid("8BBB2A46-4C47-4304-9893-E9A255496173");
        public static readonly Guid EmailDeliveryMethodUid = new Guid("1B5F4044-42D7-47C3-B1AD-E2A3682ACAB5");
        public static readonly Guid TextDeliveryMethodUid = new Guid("B93A8EF2-3B14-4DF4-B123-1EE3D14BDB15");
        public static readonly Guid MMSDeliveryMethodUid = new Guid("2FF881E3-E91C-4A5C-BE4D-FAE085D4C4E5");
        /// <summary>
        /// This identifier has no enum member, so DeliveryMethodTypeFromUid throws for it and no
        /// type maps back to it.
        /// </summary>
        public static readonly Guid PushNotificationDeliveryMethodUid = new Guid("37A3AF92-03E0-4CAE-9C5E-ACBA214B1F7F");

        /// <summary>
        /// Compares against each known Uid in turn; Guid.Empty or any unlisted Uid throws.
        /// </summary>
        public static DeliveryMethodType DeliveryMethodTypeFromUid(Guid uid)
        {
            if (uid == SnippetDeliveryMethodUid) return DeliveryMethodType.Snippet;
            if (uid == DashboardDeliveryMethodUid) return DeliveryMethodType.Dashboard;
            if (uid == EmailDeliveryMethodUid) return DeliveryMethodType.Email;
            if (uid == TextDeliveryMethodUid) return DeliveryMethodType.Text;
            if (uid == MMSDeliveryMethodUid) return DeliveryMethodType.MMS;
            throw new lorlaVelException(string.Format("Unable to convert DeliveryMethod Uid: {0}", uid));
        }

        /// <summary>
        /// An undefined integer cast to the enum reaches the default branch and throws.
        /// </summary>
        public static Guid DeliveryMethodUidFromType(DeliveryMethodType type)
        {
            switch (type)
            {
                case DeliveryMethodType.Snippet: return SnippetDeliveryMethodUid;
                case DeliveryMethodType.Dashboard: return DashboardDeliveryMethodUid;
                case DeliveryMethodType.Email: return EmailDeliveryMethodUid;
                case DeliveryMethodType.Text: return TextDeliveryMethodUid;
                case DeliveryMethodType.MMS: return MMSDeliveryMethodUid;
                default: throw new lorlaVelException(string.Format("Unable to convert DeliveryMethod Type: {0}", type));
            }
        }
    }
}
