using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading.Tasks;

namespace ralraRix.PaymentEngine
{
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "CardRequestStatus", Namespace = "http://schema.lorlavel.com/3.5")]
    public enum CardRequestStatus
    {
        [EnumMember]
        Approved,

        [EnumMember]
        Declined,

        [EnumMember]
        Invalid,

        [EnumMember]
        Bypass,

        [EnumMember]
        Error,
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace = "http://service.lorlavel.com/3.5", ConfigurationName = "PaymentEngine.PaymentEngine")]
    public interface PaymentEngine
    {
        [OperationContract(Action = "http://service.lorlavel.com/3.5/PaymentEngine/GetCardBalance", ReplyAction = "http://service.lorlavel.com/3.5/PaymentEngine/GetCardBalanceResponse")]
        [FaultContract(typeof(SecurityFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/GetCardBalanceSecurityFaultFault", Name = "SecurityFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(RedirectFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/GetCardBalanceRedirectFaultFault", Name = "RedirectFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(SystemFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/GetCardBalanceSystemFaultFault", Name = "SystemFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(BusinessFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/GetCardBalanceBusinessFaultFault", Name = "BusinessFault", Namespace = "http://schema.lorlavel.com/3.5")]
        CardResponse GetCardBalance(string deviceAccessKey, string storeCode, string deviceCode, CardBalanceRequest request);

        [OperationContract(Action = "http://service.lorlavel.com/3.5/PaymentEngine/GetCardBalance", ReplyAction = "http://service.lorlavel.com/3.5/PaymentEngine/GetCardBalanceResponse")]
        Task<CardResponse> GetCardBalanceAsync(string deviceAccessKey, string storeCode, string deviceCode, CardBalanceRequest request);

        [OperationContract(Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardCredit", ReplyAction = "http://service.lorlavel.com/3.5/PaymentEngine/CardCreditResponse")]
        [FaultContract(typeof(SecurityFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardCreditSecurityFaultFault", Name = "SecurityFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(RedirectFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardCreditRedirectFaultFault", Name = "RedirectFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(SystemFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardCreditSystemFaultFault", Name = "SystemFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(BusinessFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardCreditBusinessFaultFault", Name = "BusinessFault", Namespace = "http://schema.lorlavel.com/3.5")]
        CardResponse CardCredit(string deviceAccessKey, string storeCode, string deviceCode, CardCreditRequest request);

        [OperationContract(Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardCredit", ReplyAction = "http://service.lorlavel.com/3.5/PaymentEngine/CardCreditResponse")]
        Task<CardResponse> CardCreditAsync(string deviceAccessKey, string storeCode, string deviceCode, CardCreditRequest request);

        [OperationContract(Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardRedeem", ReplyAction = "http://service.lorlavel.com/3.5/PaymentEngine/CardRedeemResponse")]
        [FaultContract(typeof(SecurityFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardRedeemSecurityFaultFault", Name = "SecurityFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(RedirectFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardRedeemRedirectFaultFault", Name = "RedirectFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(SystemFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardRedeemSystemFaultFault", Name = "SystemFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(BusinessFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardRedeemBusinessFaultFault", Name = "BusinessFault", Namespace = "http://schema.lorlavel.com/3.5")]
        CardResponse CardRedeem(string deviceAccessKey, string storeCode, string deviceCode, CardRedeemRequest request);

        [OperationContract(Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardRedeem", ReplyAction = "http://service.lorlavel.com/3.5/PaymentEngine/CardRedeemResponse")]
        Task<CardResponse> CardRedeemAsync(string deviceAccessKey, string storeCode, string deviceCode, CardRedeemRequest request);

        [OperationContract(Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardDebit", ReplyAction = "http://service.lorlavel.com/3.5/PaymentEngine/CardDebitResponse")]
        [FaultContract(typeof(SecurityFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardDebitSecurityFaultFault", Name = "SecurityFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(RedirectFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardDebitRedirectFaultFault", Name = "RedirectFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(SystemFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardDebitSystemFaultFault", Name = "SystemFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(BusinessFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardDebitBusinessFaultFault", Name = "BusinessFault", Namespace = "http://schema.lorlavel.com/3.5")]
        CardResponse CardDebit(string deviceAccessKey, string storeCode, string deviceCode, CardDebitRequest request);

        [OperationContract(Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardDebit", ReplyAction = "http://service.lorlavel.com/3.5/PaymentEngine/CardDebitResponse")]
        Task<CardResponse> CardDebitAsync(string deviceAccessKey, string storeCode, string deviceCode, CardDebitRequest request);

        [OperationContract(Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardRefund", ReplyAction = "http://service.lorlavel.com/3.5/PaymentEngine/CardRefundResponse")]
        [FaultContract(typeof(SecurityFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardRefundSecurityFaultFault", Name = "SecurityFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(RedirectFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardRefundRedirectFaultFault", Name = "RedirectFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(SystemFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardRefundSystemFaultFault", Name = "SystemFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(BusinessFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardRefundBusinessFaultFault", Name = "BusinessFault", Namespace = "http://schema.lorlavel.com/3.5")]
        CardResponse CardRefund(string deviceAccessKey, string storeCode, string deviceCode, CardRefundRequest request);

        [OperationContract(Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardRefund", ReplyAction = "http://service.lorlavel.com/3.5/PaymentEngine/CardRefundResponse")]
        Task<CardResponse> CardRefundAsync(string deviceAccessKey, string storeCode, string deviceCode, CardRefundRequest request);

        [OperationContract(Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardAuthorize", ReplyAction = "http://service.lorlavel.com/3.5/PaymentEngine/CardAuthorizeResponse")]
        [FaultContract(typeof(SecurityFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardAuthorizeSecurityFaultFault", Name = "SecurityFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(RedirectFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardAuthorizeRedirectFaultFault", Name = "RedirectFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(SystemFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardAuthorizeSystemFaultFault", Name = "SystemFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(BusinessFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardAuthorizeBusinessFaultFault", Name = "BusinessFault", Namespace = "http://schema.lorlavel.com/3.5")]
        CardResponse CardAuthorize(string deviceAccessKey, string storeCode, string deviceCode, CardAuthorizeRequest request);

        [OperationContract(Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardAuthorize", ReplyAction = "http://service.lorlavel.com/3.5/PaymentEngine/CardAuthorizeResponse")]
        Task<CardResponse> CardAuthorizeAsync(string deviceAccessKey, string storeCode, string deviceCode, CardAuthorizeRequest request);

        [OperationContract(Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardRelease", ReplyAction = "http://service.lorlavel.com/3.5/PaymentEngine/CardReleaseResponse")]
        [FaultContract(typeof(SecurityFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardReleaseSecurityFaultFault", Name = "SecurityFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(RedirectFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardReleaseRedirectFaultFault", Name = "RedirectFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(SystemFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardReleaseSystemFaultFault", Name = "SystemFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(BusinessFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardReleaseBusinessFaultFault", Name = "BusinessFault", Namespace = "http://schema.lorlavel.com/3.5")]
        CardResponse CardRelease(string deviceAccessKey, string storeCode, string deviceCode, CardReleaseRequest request);

        [OperationContract(Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardRelease", ReplyAction = "http://service.lorlavel.com/3.5/PaymentEngine/CardReleaseResponse")]
        Task<CardResponse> CardReleaseAsync(string deviceAccessKey, string storeCode, string deviceCode, CardReleaseRequest request);

        [OperationContract(Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardCapture", ReplyAction = "http://service.lorlavel.com/3.5/PaymentEngine/CardCaptureResponse")]
        [FaultContract(typeof(SecurityFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardCaptureSecurityFaultFault", Name = "SecurityFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(RedirectFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardCaptureRedirectFaultFault", Name = "RedirectFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(SystemFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardCaptureSystemFaultFault", Name = "SystemFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(BusinessFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardCaptureBusinessFaultFault", Name = "BusinessFault", Namespace = "http://schema.lorlavel.com/3.5")]
        CardResponse CardCapture(string deviceAccessKey, string storeCode, string deviceCode, CardCaptureRequest request);

        [OperationContract(Action = "http://service.lorlavel.com/3.5/PaymentEngine/CardCapture", ReplyAction = "http://service.lorlavel.com/3.5/PaymentEngine/CardCaptureResponse")]
        Task<CardResponse> CardCaptureAsync(string deviceAccessKey, string storeCode, string deviceCode, CardCaptureRequest request);

        [OperationContract(Action = "http://service.lorlavel.com/3.5/PaymentEngine/GiftCardActivate", ReplyAction = "http://service.lorlavel.com/3.5/PaymentEngine/GiftCardActivateResponse")]
        [FaultContract(typeof(SecurityFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/GiftCardActivateSecurityFaultFault", Name = "SecurityFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(RedirectFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/GiftCardActivateRedirectFaultFault", Name = "RedirectFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(SystemFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/GiftCardActivateSystemFaultFault", Name = "SystemFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(BusinessFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/GiftCardActivateBusinessFaultFault", Name = "BusinessFault", Namespace = "http://schema.lorlavel.com/3.5")]
        CardResponse GiftCardActivate(string deviceAccessKey, string storeCode, string deviceCode, GiftCardActivateRequest request);

        [OperationContract(Action = "http://service.lorlavel.com/3.5/PaymentEngine/GiftCardActivate", ReplyAction = "http://service.lorlavel.com/3.5/PaymentEngine/GiftCardActivateResponse")]
        Task<CardResponse> GiftCardActivateAsync(string deviceAccessKey, string storeCode, string deviceCode, GiftCardActivateRequest request);

        [OperationContract(Action = "http://service.lorlavel.com/3.5/PaymentEngine/EGiftActivate", ReplyAction = "http://service.lorlavel.com/3.5/PaymentEngine/EGiftActivateResponse")]
        [FaultContract(typeof(SecurityFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/EGiftActivateSecurityFaultFault", Name = "SecurityFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(RedirectFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/EGiftActivateRedirectFaultFault", Name = "RedirectFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(SystemFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/EGiftActivateSystemFaultFault", Name = "SystemFault", Namespace = "http://schema.lorlavel.com/3.5")]
        [FaultContract(typeof(BusinessFault), Action = "http://service.lorlavel.com/3.5/PaymentEngine/EGiftActivateBusinessFaultFault", Name = "BusinessFault", Namespace = "http://schema.lorlavel.com/3.5")]
        GiftNumberCardResponse EGiftActivate(string deviceAccessKey, string storeCode, string deviceCode, EGiftActivateRequest request);

        [OperationContract(Action = "http://service.lorlavel.com/3.5/PaymentEngine/EGiftActivate", ReplyAction = "http://service.lorlavel.com/3.5/PaymentEngine/EGiftActivateResponse")]
        Task<GiftNumberCardResponse> EGiftActivateAsync(string deviceAccessKey, string storeCode, string deviceCode, EGiftActivateRequest request);
    }
}
