using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;


namespace lorlaVel.Entities.Customers.Protos {
  [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
  public sealed class CustomerSummary : pb::IMessage<CustomerSummary>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CustomerSummary> _parser = new pb::MessageParser<CustomerSummary>(() => new CustomerSummary());
    private pb::UnknownFieldSet _unknownFields;

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CustomerSummary> Parser { get { return _parser; } }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::lorlaVel.Entities.Customers.Protos.LorlaVelCustomersReflection.Descriptor.MessageTypes[0]; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CustomerSummary() {
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CustomerSummary(CustomerSummary other) : this() {
      uid_ = other.uid_;
      externalId_ = other.externalId_;
      code_ = other.code_;
      firstName_ = other.firstName_;
      lastName_ = other.lastName_;
      companyName_ = other.companyName_;
      loyaltyCardNumber_ = other.loyaltyCardNumber_;
      emailAddress_ = other.emailAddress_;
      emailAddress2_ = other.emailAddress2_;
      mobilePhone_ = other.mobilePhone_;
      phone1_ = other.phone1_;
      phone2_ = other.phone2_;
      faxNumber_ = other.faxNumber_;
      registeredCard_ = other.registeredCard_;
      mobileDeviceId_ = other.mobileDeviceId_;
      expandable_ = other.expandable_ != null ? other.expandable_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CustomerSummary Clone() {
      return new CustomerSummary(this);
    }

    /// <summary>Field number for the "uid" field.</summary>
    public const int UidFieldNumber = 1;
    private readonly static pb::ByteString UidDefaultValue = pb::ByteString.Empty;

    private pb::ByteString uid_;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString Uid {
      get { return uid_ ?? UidDefaultValue; }
      set {
        uid_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the uid field is set</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasUid {
      get { return uid_ != null; }
    }
    /// <summary>Clears the value of the uid field</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearUid() {
      uid_ = null;
    }

    /// <summary>Field number for the "externalId" field.</summary>
    public const int ExternalIdFieldNumber = 2;
    private readonly static string ExternalIdDefaultValue = "";

    private string externalId_;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ExternalId {
      get { return externalId_ ?? ExternalIdDefaultValue; }
      set {
        externalId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the externalId field is set</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasExternalId {
      get { return externalId_ != null; }
    }
    /// <summary>Clears the value of the externalId field</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearExternalId() {
      externalId_ = null;
    }

    /// <summary>Field number for the "code" field.</summary>
    public const int CodeFieldNumber = 3;
    private readonly static string CodeDefaultValue = "";

    private string code_;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Code {
      get { return code_ ?? CodeDefaultValue; }
      set {
        code_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the code field is set</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasCode {
      get { return code_ != null; }
    }
    /// <summary>Clears the value of the code field</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearCode() {
      code_ = null;
    }

    /// <summary>Field number for the "firstName" field.</summary>
    public const int FirstNameFieldNumber = 4;
    private readonly static string FirstNameDefaultValue = "";

    private string firstName_;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string FirstName {
      get { return firstName_ ?? FirstNameDefaultValue; }
      set {
        firstName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the firstName field is set</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasFirstName {
      get { return firstName_ != null; }
    }
    /// <summary>Clears the value of the firstName field</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearFirstName() {
      firstName_ = null;
    }

    /// <summary>Field number for the "lastName" field.</summary>
    public const int LastNameFieldNumber = 5;
    private readonly static string LastNameDefaultValue = "";

    private string lastName_;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string LastName {
      get { return lastName_ ?? LastNameDefaultValue; }
      set {
        lastName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the lastName field is set</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasLastName {
      get { return lastName_ != null; }
    }
    /// <summary>Clears the value of the lastName field</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearLastName() {
      lastName_ = null;
    }

    /// <summary>Field number for the "companyName" field.</summary>
    public const int CompanyNameFieldNumber = 6;
    private readonly static string CompanyNameDefaultValue = "";

    private string companyName_;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string CompanyName {
      get { return companyName_ ?? CompanyNameDefaultValue; }
      set {
        companyName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the companyName field is set</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasCompanyName {
      get { return companyName_ != null; }
    }
    /// <summary>Clears the value of the companyName field</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearCompanyName() {
      companyName_ = null;
    }

    /// <summary>Field number for the "loyaltyCardNumber" field.</summary>
    public const int LoyaltyCardNumberFieldNumber = 7;
    private readonly static string LoyaltyCardNumberDefaultValue = "";

    private string loyaltyCardNumber_;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string LoyaltyCardNumber {
      get { return loyaltyCardNumber_ ?? LoyaltyCardNumberDefaultValue; }
      set {
        loyaltyCardNumber_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the loyaltyCardNumber field is set</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasLoyaltyCardNumber {
      get { return loyaltyCardNumber_ != null; }
    }
    /// <summary>Clears the value of the loyaltyCardNumber field</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearLoyaltyCardNumber() {
      loyaltyCardNumber_ = null;
    }

    /// <summary>Field number for the "emailAddress" field.</summary>
    public const int EmailAddressFieldNumber = 8;
    private readonly static string EmailAddressDefaultValue = "";

    private string emailAddress_;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string EmailAddress {
      get { return emailAddress_ ?? EmailAddressDefaultValue; }
      set {
        emailAddress_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the emailAddress field is set</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasEmailAddress {
      get { return emailAddress_ != null; }
    }
    /// <summary>Clears the value of the emailAddress field</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearEmailAddress() {
      emailAddress_ = null;
    }

    /// <summary>Field number for the "emailAddress2" field.</summary>
    public const int EmailAddress2FieldNumber = 9;
    private readonly static string EmailAddress2DefaultValue = "";

    private string emailAddress2_;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string EmailAddress2 {
      get { return emailAddress2_ ?? EmailAddress2DefaultValue; }
      set {
        emailAddress2_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the emailAddress2 field is set</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasEmailAddress2 {
      get { return emailAddress2_ != null; }
    }
    /// <summary>Clears the value of the emailAddress2 field</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearEmailAddress2() {
      emailAddress2_ = null;
    }

    /// <summary>Field number for the "mobilePhone" field.</summary>
    public const int MobilePhoneFieldNumber = 10;
    private readonly static string MobilePhoneDefaultValue = "";

    private string mobilePhone_;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string MobilePhone {
      get { return mobilePhone_ ?? MobilePhoneDefaultValue; }
      set {
        mobilePhone_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the mobilePhone field is set</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasMobilePhone {
      get { return mobilePhone_ != null; }
    }
    /// <summary>Clears the value of the mobilePhone field</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearMobilePhone() {
      mobilePhone_ = null;
    }

    /// <summary>Field number for the "phone1" field.</summary>
    public const int Phone1FieldNumber = 11;
    private readonly static string Phone1DefaultValue = "";

    private string phone1_;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Phone1 {
      get { return phone1_ ?? Phone1DefaultValue; }
      set {
        phone1_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the phone1 field is set</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasPhone1 {
      get { return phone1_ != null; }
    }
    /// <summary>Clears the value of the phone1 field</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearPhone1() {
      phone1_ = null;
    }

    /// <summary>Field number for the "phone2" field.</summary>
    public const int Phone2FieldNumber = 12;
    private readonly static string Phone2DefaultValue = "";

    private string phone2_;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Phone2 {
      get { return phone2_ ?? Phone2DefaultValue; }
      set {
        phone2_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the phone2 field is set</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasPhone2 {
      get { return phone2_ != null; }
    }
    /// <summary>Clears the value of the phone2 field</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearPhone2() {
      phone2_ = null;
    }

    /// <summary>Field number for the "faxNumber" field.</summary>
    public const int FaxNumberFieldNumber = 13;
    private readonly static string FaxNumberDefaultValue = "";

    private string faxNumber_;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string FaxNumber {
      get { return faxNumber_ ?? FaxNumberDefaultValue; }
      set {
        faxNumber_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the faxNumber field is set</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasFaxNumber {
      get { return faxNumber_ != null; }
    }
    /// <summary>Clears the value of the faxNumber field</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearFaxNumber() {
      faxNumber_ = null;
    }

    /// <summary>Field number for the "registeredCard" field.</summary>
    public const int RegisteredCardFieldNumber = 14;
    private readonly static string RegisteredCardDefaultValue = "";

    private string registeredCard_;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string RegisteredCard {
      get { return registeredCard_ ?? RegisteredCardDefaultValue; }
      set {
        registeredCard_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the registeredCard field is set</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasRegisteredCard {
      get { return registeredCard_ != null; }
    }
    /// <summary>Clears the value of the registeredCard field</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearRegisteredCard() {
      registeredCard_ = null;
    }

    /// <summary>Field number for the "mobileDeviceId" field.</summary>
    public const int MobileDeviceIdFieldNumber = 15;
    private readonly static string MobileDeviceIdDefaultValue = "";

    private string mobileDeviceId_;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string MobileDeviceId {
      get { return mobileDeviceId_ ?? MobileDeviceIdDefaultValue; }
      set {
        mobileDeviceId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the mobileDeviceId field is set</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasMobileDeviceId {
      get { return mobileDeviceId_ != null; }
    }
    /// <summary>Clears the value of the mobileDeviceId field</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearMobileDeviceId() {
      mobileDeviceId_ = null;
    }

    /// <summary>Field number for the "expandable" field.</summary>
    public const int ExpandableFieldNumber = 990;
    private global::lorlaVel.Entities.ExpandableEntityBase expandable_;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::lorlaVel.Entities.ExpandableEntityBase Expandable {
      get { return expandable_; }
      set {
        expandable_ = value;
      }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CustomerSummary);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CustomerSummary other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }

      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Uid != other.Uid) return false;
      if (ExternalId != other.ExternalId) return false;
      if (Code != other.Code) return false;
      if (FirstName != other.FirstName) return false;
      if (LastName != other.LastName) return false;
      if (CompanyName != other.CompanyName) return false;
      if (LoyaltyCardNumber != other.LoyaltyCardNumber) return false;
      if (EmailAddress != other.EmailAddress) return false;
      if (EmailAddress2 != other.EmailAddress2) return false;
      if (MobilePhone != other.MobilePhone) return false;
      if (Phone1 != other.Phone1) return false;
      if (Phone2 != other.Phone2) return false;
      if (FaxNumber != other.FaxNumber) return false;
      if (RegisteredCard != other.RegisteredCard) return false;
      if (MobileDeviceId != other.MobileDeviceId) return false;
      if (!object.Equals(Expandable, other.Expandable)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (HasUid) hash ^= Uid.GetHashCode();
      if (HasExternalId) hash ^= ExternalId.GetHashCode();
      if (HasCode) hash ^= Code.GetHashCode();
      if (HasFirstName) hash ^= FirstName.GetHashCode();
      if (HasLastName) hash ^= LastName.GetHashCode();
      if (HasCompanyName) hash ^= CompanyName.GetHashCode();
      if (HasLoyaltyCardNumber) hash ^= LoyaltyCardNumber.GetHashCode();
      if (HasEmailAddress) hash ^= EmailAddress.GetHashCode();
      if (HasEmailAddress2) hash ^= EmailAddress2.GetHashCode();
      if (HasMobilePhone) hash ^= MobilePhone.GetHashCode();
      if (HasPhone1) hash ^= Phone1.GetHashCode();
      if (HasPhone2) hash ^= Phone2.GetHashCode();
      if (HasFaxNumber) hash ^= FaxNumber.GetHashCode();
      if (HasRegisteredCard) hash ^= RegisteredCard.GetHashCode();
      if (HasMobileDeviceId) hash ^= MobileDeviceId.GetHashCode();
      if (expandable_ != null) hash ^= Expandable.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (HasUid) {
        output.WriteRawTag(10);
        output.WriteBytes(Uid);
      }
      if (HasExternalId) {
        output.WriteRawTag(18);
        output.WriteString(ExternalId);
      }
      if (HasCode) {
        output.WriteRawTag(26);
        output.WriteString(Code);
      }
      if (HasFirstName) {
        output.WriteRawTag(34);
        output.WriteString(FirstName);
      }
      if (HasLastName) {
        output.WriteRawTag(42);
        output.WriteString(LastName);
      }
      if (HasCompanyName) {
        output.WriteRawTag(50);
        output.WriteString(CompanyName);
      }
      if (HasLoyaltyCardNumber) {
        output.WriteRawTag(58);
        output.WriteString(LoyaltyCardNumber);
      }
      if (HasEmailAddress) {
        output.WriteRawTag(66);
        output.WriteString(EmailAddress);
      }
      if (HasEmailAddress2) {
        output.WriteRawTag(74);
        output.WriteString(EmailAddress2);
      }
      if (HasMobilePhone) {
        output.WriteRawTag(82);
        output.WriteString(MobilePhone);
      }
      if (HasPhone1) {
        output.WriteRawTag(90);
        output.WriteString(Phone1);
      }
      if (HasPhone2) {
        output.WriteRawTag(98);
        output.WriteString(Phone2);
      }
      if (HasFaxNumber) {
        output.WriteRawTag(106);
        output.WriteString(FaxNumber);
      }
      if (HasRegisteredCard) {
        output.WriteRawTag(114);
        output.WriteString(RegisteredCard);
      }
      if (HasMobileDeviceId) {
        output.WriteRawTag(122);
        output.WriteString(MobileDeviceId);
      }
      if (expandable_ != null) {
        output.WriteRawTag(242, 61);
        output.WriteMessage(Expandable);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (HasUid) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(Uid);
      }
      if (HasExternalId) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ExternalId);
      }
      if (HasCode) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Code);
      }
      if (HasFirstName) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(FirstName);
      }
      if (HasLastName) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(LastName);
      }
      if (HasCompanyName) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(CompanyName);
      }
      if (HasLoyaltyCardNumber) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(LoyaltyCardNumber);
      }
      if (HasEmailAddress) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(EmailAddress);
      }
      if (HasEmailAddress2) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(EmailAddress2);
      }
      if (HasMobilePhone) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(MobilePhone);
      }
      if (HasPhone1) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Phone1);
      }
      if (HasPhone2) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Phone2);
      }
      if (HasFaxNumber) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(FaxNumber);
      }
      if (HasRegisteredCard) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RegisteredCard);
      }
      if (HasMobileDeviceId) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(MobileDeviceId);
      }
      if (expandable_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(Expandable);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CustomerSummary other) {
      if (other == null) {
        return;
      }
      if (other.HasUid) {
        Uid = other.Uid;
      }
      if (other.HasExternalId) {
        ExternalId = other.ExternalId;
      }
      if (other.HasCode) {
        Code = other.Code;
      }
      if (other.HasFirstName) {
        FirstName = other.FirstName;
      }
      if (other.HasLastName) {
        LastName = other.LastName;
      }
      if (other.HasCompanyName) {
        CompanyName = other.CompanyName;
      }
      if (other.HasLoyaltyCardNumber) {
        LoyaltyCardNumber = other.LoyaltyCardNumber;
      }
      if (other.HasEmailAddress) {
        EmailAddress = other.EmailAddress;
      }
      if (other.HasEmailAddress2) {
        EmailAddress2 = other.EmailAddress2;
      }
      if (other.HasMobilePhone) {
        MobilePhone = other.MobilePhone;
      }
      if (other.HasPhone1) {
        Phone1 = other.Phone1;
      }
      if (other.HasPhone2) {
        Phone2 = other.Phone2;
      }
      if (other.HasFaxNumber) {
        FaxNumber = other.FaxNumber;
      }
      if (other.HasRegisteredCard) {
        RegisteredCard = other.RegisteredCard;
      }
      if (other.HasMobileDeviceId) {
        MobileDeviceId = other.MobileDeviceId;
      }
      if (other.expandable_ != null) {
        if (expandable_ == null) {
          Expandable = new global::lorlaVel.Entities.ExpandableEntityBase();
        }
        Expandable.MergeFrom(other.Expandable);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            Uid = input.ReadBytes();
            break;
          }
          case 18: {
            ExternalId = input.ReadString();
            break;
          }
          case 26: {
            Code = input.ReadString();
            break;
          }
          case 34: {
            FirstName = input.ReadString();
            break;
          }
          case 42: {
            LastName = input.ReadString();
            break;
          }
          case 50: {
            CompanyName = input.ReadString();
            break;
          }
          case 58: {
            LoyaltyCardNumber = input.ReadString();
            break;
          }
          case 66: {
            EmailAddress = input.ReadString();
            break;
          }
          case 74: {
            EmailAddress2 = input.ReadString();
            break;
          }
          case 82: {
            MobilePhone = input.ReadString();
            break;
          }
          case 90: {
            Phone1 = input.ReadString();
            break;
          }
          case 98: {
            Phone2 = input.ReadString();
            break;
          }
          case 106: {
            FaxNumber = input.ReadString();
            break;
          }
          case 114: {
            RegisteredCard = input.ReadString();
            break;
          }
          case 122: {
            MobileDeviceId = input.ReadString();
            break;
          }
          case 7922: {
            if (expandable_ == null) {
              Expandable = new global::lorlaVel.Entities.ExpandableEntityBase();
            }
            input.ReadMessage(Expandable);
            break;
          }
        }
      }
    }
  }
}
