/*
 * The data contracts of the payment engine contract in Reference.cs: the card reply, the request of
 * each operation and the four faults, all in the schema namespace. Members go on the wire in
 * alphabetical order, as the DataContractSerializer orders them.
 */
using System;
using System.Runtime.Serialization;

namespace ralraRix.PaymentEngine
{
    [DataContract(Namespace = "http://schema.lorlavel.com/3.5")]
    public class CardResponse
    {
        [DataMember] public decimal AvailableBalance { get; set; }
        [DataMember] public string Message { get; set; }
        [DataMember] public CardRequestStatus Status { get; set; }
        [DataMember] public string TransactionCode { get; set; }
    }

    [DataContract(Namespace = "http://schema.lorlavel.com/3.5")]
    public class GiftNumberCardResponse : CardResponse { }

    [DataContract(Namespace = "http://schema.lorlavel.com/3.5")]
    public class CardBalanceRequest
    {
        [DataMember] public string CardNumber { get; set; }
        [DataMember] public string CustomerCode { get; set; }
        [DataMember] public bool Swiped { get; set; }
        [DataMember] public string TenderCode { get; set; }
    }

    [DataContract(Namespace = "http://schema.lorlavel.com/3.5")]
    public class CardAuthorizeRequest
    {
        [DataMember] public decimal Amount { get; set; }
        [DataMember] public string CardNumber { get; set; }
        [DataMember] public string CustomerCode { get; set; }
        [DataMember] public bool Swiped { get; set; }
        [DataMember] public string TenderCode { get; set; }
    }

    [DataContract(Namespace = "http://schema.lorlavel.com/3.5")]
    public class CardCreditRequest
    {
        [DataMember] public decimal Amount { get; set; }
        [DataMember] public string CardNumber { get; set; }
        [DataMember] public string CustomerCode { get; set; }
        [DataMember(EmitDefaultValue = false)] public Guid CustomerUid { get; set; }
        [DataMember] public string TenderCode { get; set; }
    }

    [DataContract(Namespace = "http://schema.lorlavel.com/3.5")]
    public class CardRedeemRequest
    {
        [DataMember] public decimal Amount { get; set; }
        [DataMember] public string CardNumber { get; set; }
        [DataMember] public string CommandUid { get; set; }
        [DataMember] public string CustomerCode { get; set; }
        [DataMember(EmitDefaultValue = false)] public Guid CustomerUid { get; set; }
        [DataMember] public string TenderCode { get; set; }
    }

    [DataContract(Namespace = "http://schema.lorlavel.com/3.5")]
    public class CardReleaseRequest
    {
        [DataMember] public string TransactionCode { get; set; }
    }

    [DataContract(Namespace = "http://schema.lorlavel.com/3.5")]
    public class CardCaptureRequest
    {
        [DataMember] public decimal Amount { get; set; }
        [DataMember] public string TransactionCode { get; set; }
    }

    [DataContract(Namespace = "http://schema.lorlavel.com/3.5")]
    public class GiftCardActivateRequest
    {
        [DataMember] public decimal Amount { get; set; }
        [DataMember] public string CardNumber { get; set; }
        [DataMember] public string CustomerCode { get; set; }
    }

    [DataContract(Namespace = "http://schema.lorlavel.com/3.5")]
    public class CardDebitRequest { }

    [DataContract(Namespace = "http://schema.lorlavel.com/3.5")]
    public class CardRefundRequest { }

    [DataContract(Namespace = "http://schema.lorlavel.com/3.5")]
    public class EGiftActivateRequest { }

    [DataContract(Namespace = "http://schema.lorlavel.com/3.5")]
    public class SecurityFault { }

    [DataContract(Namespace = "http://schema.lorlavel.com/3.5")]
    public class RedirectFault { }

    [DataContract(Namespace = "http://schema.lorlavel.com/3.5")]
    public class SystemFault { }

    [DataContract(Namespace = "http://schema.lorlavel.com/3.5")]
    public class BusinessFault { }
}
