/*
 * Runs one card operation, chosen by Operation. Load copies the caller's amount and settings into
 * the controls, and Configure reshapes the dialog for a balance check, a loyalty approval, an
 * activation, an increment or a charge. Approve and Check Balance both build a TenderTransaction
 * and call ProcessGiftTransRequest. That method always asks the service for the card balance
 * first, then lets ProcessBalanceResponseAsync decide, by the transaction's action, whether to
 * warn, lower the amount, request an authorization or close with OK. Card numbers are typed, or
 * collected from a swipe by the key handler, which fills _cardCapture and sets _swiped.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing;
using ralraRix.GiftAndLoyalty;
using ralraRix.Helper;

namespace ralraRix
{
    public partial class GiftForm : Form
    {
        private readonly CartProcessor _processor;
        /// <summary>
        /// Used for both the balance lookup and the authorization request; every call passes
        /// _cancelSource's token.
        /// </summary>
        private readonly PaymentEngineService _service;
        private string _LoyaltyCardNumber;

        #region *Properties*

        /// <summary>
        /// Sent with every balance request and every transaction the form builds.
        /// </summary>
        public string CustomerCode
        {
            get { return _customerCode; }
            set { _customerCode = value; }
        }

        /// <summary>
        /// Limit checked by absolute value in txtAmount_Validating; left at its default of zero,
        /// any nonzero amount fails that check, so it must be set before the amount can be edited.
        /// </summary>
        public decimal CardMax
        {
            set { _cardMax = value; }
        }

        /// <summary>
        /// Starts as the caller's amount and is shown with two decimals at Load. Validation
        /// replaces it with the parsed text, and it is lowered to the card balance when the balance
        /// is short; transactions read it when they are built.
        /// </summary>
        public decimal CardAmount
        {
            get { return _cardAmount; }
            set 
            {
                _cardAmount = value; 
            }
        }

        public int RegisterId
        {
            get { return _registerId; }
            set { _registerId = value; }
        }

        /// <summary>
        /// After an authorized charge this holds the code from the authorization response, or null
        /// when that response is null; other outcomes leave it unchanged.
        /// </summary>
        public string TransactionCode
        {
            get { return _transCode; }
            set { _transCode = value; }
        }

        /// <summary>
        /// Read straight from the text box, so after a swipe it holds the number parsed from the
        /// track, not the raw capture.
        /// </summary>
        public string CardNumber
        {
            get { return txtCardNumber.Text; }
        }

        /// <summary>
        /// In Loyalty mode Configure copies this into the card box, and Check Balance sends it as
        /// the loyalty transaction's card number.
        /// </summary>
        public string LoyaltyCardNumber
        {
            get { return _LoyaltyCardNumber; }
            set { _LoyaltyCardNumber = value; }
        }

        /// <summary>
        /// Passed as the tender code to the balance lookup and to each transaction.
        /// </summary>
        public string TenderCode
        {
            get { return _tenderCode; }
            set { _tenderCode = value; }
        }

        /// <summary>
        /// Raw characters collected during a swipe, starting with the start character; Clear and
        /// ordinary keystrokes reset it.
        /// </summary>
        public string CardCapture
        {
            get { return _cardCapture; }
            set { _cardCapture = value; }
        }

        /// <summary>
        /// True while a swipe is being collected; SetButtonState keeps both action buttons disabled
        /// for as long as it is set.
        /// </summary>
        public bool CaptureCard
        {
            get { return _captureCard; }
            set { _captureCard = value; }
        }


        public object Cashier
        {
            get { return _cashier; }
            set { _cashier = value; }
        }

        /// <summary>
        /// Picks the return titles and tender actions, and lets validation accept negative amounts.
        /// </summary>
        public bool IsReturn
        {
            get { return _isReturn; }
            set { _isReturn = value; }
        }

        public bool IsManager
        {
            get { return _isManager ; }
            set { _isManager = value; }
        }

        /// <summary>
        /// Reading returns the live checkbox state. Setting only stores the value that Load copies
        /// into the checkbox, so a value set after Load never reaches it.
        /// </summary>
        public bool ProcessMoreCards
        {
            get { return cbMultipleCards.Checked; }
            set { _processMoreCards = value; }
        }
        /// <summary>
        /// Chooses the layout in Configure and, for Activate, Increment and Sale, the tender action
        /// that Approve sends; Check and Loyalty work through the Check Balance button instead.
        /// </summary>
        public enum Operations
        {
            Unknown,
            Activate,
            Increment,
            Sale,
            Check,
            Loyalty
        }


        #endregion
        private string _tenderCode;
        private decimal _cardMax;
        private decimal _cardAmount;
        private int _registerId;
        private string _transCode;
        private string _cardCapture;
        private bool _captureCard;
        /// <summary>
        /// True only when the current number came from a completed swipe; any ordinary key resets
        /// it, and it is passed with every balance request and transaction.
        /// </summary>
        private bool _swiped;
        private bool _isManager;
        /// <summary>
        /// One source serves every service call the form makes; Cancel triggers it.
        /// </summary>
        private System.Threading.CancellationTokenSource _cancelSource = new System.Threading.CancellationTokenSource();
        private object _cashier;
        private bool _isReturn;
        private string _customerCode;
        private bool _processMoreCards;
        private Operations _operation;
        /// <summary>
        /// Default button saved at Load after Configure, so Check and Loyalty modes restore Check
        /// Balance rather than Approve when a swipe ends or the number is cleared.
        /// </summary>
        private IButtonControl _acceptButton;

        /// <summary>
        /// Stores the services and the starting checkbox value; TopMost keeps the dialog above
        /// other windows.
        /// </summary>
        public GiftForm(CartProcessor processor, PaymentEngineService service, bool processMore = false)
        {
            _processor = processor;
            _service = service;
            _processMoreCards = processMore;
            InitializeComponent();
            TopMost = true;
            StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// Unknown matches no case and leaves the designer layout as it is.
        /// </summary>
        public void Configure()
        {
            switch (_operation)
            {
                case Operations.Check:
                    lblTitle.Text = @"Check Balance";
                    // Moves Check Balance into Approve's slot by right-aligning the two: Approve
                    // sits at 255 and is 96 wide, so its right edge is 351, and the 96-wide
                    // balance button lands at 255, level with Approve's top.
                    btnCheckBalance.Location = new Point(btnApprove.Right - btnCheckBalance.Width, btnApprove.Top);
                    btnCancel.Text = @"Close";
                    cbMultipleCards.Visible = false;
                    btnApprove.Enabled = false;
                    // Enter now triggers the balance check instead of Approve.
                    AcceptButton = btnCheckBalance;
                    lblAmount.Visible = false;
                    txtAmount.Visible = false;
                    break;
                // Loyalty reuses the balance button, renamed Approve, as its only action: the
                // handler checks the loyalty balance and authorizes the charge when the balance
                // covers it. The number comes from LoyaltyCardNumber and cannot be edited or
                // cleared.
                case Operations.Loyalty:
                    lblTitle.Text = @"Approve Loyalty Balance";
                    txtCardNumber.Text = LoyaltyCardNumber;
                    btnCheckBalance.Location = new Point(btnApprove.Right - btnCheckBalance.Width, btnApprove.Top);
                    btnCancel.Text = @"Close";
                    cbMultipleCards.Visible = false;
                    btnApprove.Enabled = false;
                    btnCheckBalance.Text = "Approve";
                    AcceptButton = btnCheckBalance;
                    lblAmount.Visible = true;
                    txtAmount.Visible = true;
                    txtCardNumber.ReadOnly = true;
                    btnReset.Visible = false;
                    break;
                case Operations.Activate:
                    lblTitle.Text = _isReturn ? @"Activate Card - Return" : @"Activate Card";
                    // Activation and increment amounts come from the caller and cannot be edited;
                    // only Sale lets the cashier change the amount and use the multiple-cards
                    // option.
                    txtAmount.ReadOnly = true;
                    cbMultipleCards.Enabled = false;
                    break;
                case Operations.Increment:
                    lblTitle.Text = _isReturn ? @"Increment Card - Return" : @"Increment Card";
                    txtAmount.ReadOnly = true;
                    cbMultipleCards.Enabled = false;
                    break;
                case Operations.Sale:
                    lblTitle.Text = _isReturn ? @"Charge Card - Return" : @"Charge Card";
                    txtAmount.ReadOnly = false;
                    cbMultipleCards.Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// Must be set before the form loads, because Configure reads it only at Load.
        /// </summary>
        public Operations Operation
        {
            get { return _operation; }
            set { _operation = value; }
        }

        #region *Events*

        /// <summary>
        /// Order matters here. The amount text is filled before Configure, and the accept button is
        /// saved after Configure, so _acceptButton holds the mode's default. For example, a
        /// CardAmount of 25 shows as "25.00".
        /// </summary>
        private void GiftCard_Load(object sender, EventArgs e)
        {
            cbMultipleCards.Checked = _processMoreCards;
            txtAmount.Text = CardAmount.ToString("f2");
            Configure();
            _acceptButton = AcceptButton;
        }

        private async void btnApprove_Click(object sender, EventArgs e)
        {
            // Disabled at once so a second click cannot start another request while this one is
            // awaited; SetButtonState re-enables it after the response is handled.
            btnApprove.Enabled = false;

            // Maps the operation and the return flag to a tender action. Activate gives Activate,
            // Increment gives Credit and Sale gives Charge. The return of an activation or an
            // increment gives Charge, and the return of a sale gives Credit.
            TenderActions action = TenderActions.Undefined;
            var progressMsg = "";
            switch (_operation)
            {
                case Operations.Activate:
                    if(!_isReturn) 
                    {
                        action = TenderActions.Activate;
                        progressMsg = "Preparing card for activation...";
                    }
                    else
                    {
                        action = TenderActions.Charge;
                        progressMsg = "Preparing card for activation return...";
                    }
                    break;
                case Operations.Increment:
                    if(!_isReturn)
                    {
                        action = TenderActions.Credit;
                        progressMsg = "Preparing card for increment...";
                    }
                    else
                    {
                        action = TenderActions.Charge;
                        progressMsg = "Preparing card for increment return...";
                    }
                    break;
                case Operations.Sale:
                    if (!_isReturn)
                    {
                        action = TenderActions.Charge;
                        progressMsg = "Preparing card to tender sale...";
                    }
                    else
                    {
                        action = TenderActions.Credit;
                        progressMsg = "Preparing card to tender return...";
                    }
                    break;
                default:
                    // Check, Loyalty and Unknown have no tender action here and send no request.
                    return;
            }
            // The amount is taken from _cardAmount as last set by validation or a balance
            // adjustment, not re-read from the text box.
            var transaction = new TenderTransaction(TenderTransactionType.Gift, action, TenderCode, txtCardNumber.Text, _swiped, _cardAmount,  CustomerCode);
            await ProcessGiftTransRequest(progressMsg, transaction);
        }

        /// <summary>
        /// Every operation fetches the balance first and then hands the response to the action
        /// handler. A cancel ends quietly, and any other failure in either step is shown in a
        /// message box instead of escaping the async void click handlers.
        /// </summary>
        private async Task ProcessGiftTransRequest(string progressMsg, TenderTransaction transaction)
        {
            try
            {
                // The tender code comes from the transaction, while GetCardBalanceAsync reads the
                // card number from the text box.
                var response = await GetCardBalanceAsync(progressMsg, transaction.TenderCode);
                await ProcessBalanceResponseAsync(transaction, response);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, string.Format("Balance request failed. {0}", ex.Message), "lorlaVel - Gift and Loyalty Processing",
                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }

        }


        /// <summary>
        /// Disables both action buttons and shows the progress bar during the call; the finally
        /// block hides the bar whether the call returns, fails or is canceled.
        /// </summary>
        private async Task<PaymentEngine.CardResponse> GetCardBalanceAsync( string progressMsg, string tenderCode)
        {
            try
            {
                this.btnApprove.Enabled = false;
                this.btnCheckBalance.Enabled = false;

                ShowProgressBar(progressMsg);
                return await _service.GiftCardBalanceAsync(CustomerCode, this.txtCardNumber.Text, tenderCode, _swiped, _cancelSource.Token);
            }

            finally
            {
                HideProgressBar();
            }
        }

        /// <summary>
        /// Branches on the transaction's action, not on Operation. A Balance action is then split
        /// by Operation into the loyalty approval and the plain balance display.
        /// </summary>
        private async Task ProcessBalanceResponseAsync( TenderTransaction tenderTransaction, PaymentEngine.CardResponse response)
        {
            try
            {
                switch (tenderTransaction.Action)
                {
                    case TenderActions.Balance:
                        // Any failed status stops here with a message; the response's balance is
                        // used below only when the lookup succeeded.
                        if (response.Status != PaymentEngine.CardRequestStatus.Approved)
                        {
                            MessageBox.Show(this,
                                string.Format("Unable to get balance on card {0}. {1}",
                                    tenderTransaction.GetCardNumberMask(), response.Message),
                                "lorlaVel - Gift and Loyalty Processing",
                                MessageBoxButtons.OK, MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1);
                            break;
                        }
                        if (Operation == Operations.Loyalty)
                        {
                            // For example, a balance of 8.00 against an amount of 10.00 shows the
                            // shortfall, sets CardAmount and the box to 8.00, and closes with
                            // Cancel, so the caller can read the lowered amount.
                            if (response.AvailableBalance < CardAmount)
                            {
                                MessageBox.Show(this,
                                    string.Format("Insufficient balance on card {0} with a balance of {1:C}.",
                                        tenderTransaction.GetCardNumberMask(), response.AvailableBalance),
                                    "lorlaVel - Gift and Loyalty Processing",
                                    MessageBoxButtons.OK, MessageBoxIcon.Information,
                                    MessageBoxDefaultButton.Button1);
                                CardAmount = response.AvailableBalance;
                                txtAmount.Text = response.AvailableBalance.ToString("f2");
                                DialogResult = DialogResult.Cancel;
                                Close();
                            }
                            else
                            {
                                // Checking for null or 0 value TenderAmountDue
                                if (tenderTransaction.Amount == 0)
                                {
                                    MessageBox.Show(this,
                                        string.Format(
                                            "Charge Declined: Tendering Amount is 0. Please make sure the charge is more than 0."),
                                        "lorlaVel - Gift and Loyalty Processing",
                                        MessageBoxButtons.OK, MessageBoxIcon.Error,
                                        MessageBoxDefaultButton.Button1);
                                    break;
                                }

                                else if (tenderTransaction.Amount > 0)
                                {
                                    // Only a positive amount is authorized. ConfigureAwait(true)
                                    // resumes on the UI thread, so the message box and Close below
                                    // run there.
                                    var authRsp = await _service.AuthorizeCardAsync(tenderTransaction, _cancelSource.Token).ConfigureAwait(true);
                                    if (!IsAuthorized(tenderTransaction, authRsp))
                                        break;
                                    _transCode = authRsp.TransactionCode;
                                }

                                MessageBox.Show(this,
                                    string.Format("Loyalty Card: {0} has a balance of {1:C} and is approved for a charge of {2:C}.",
                                        tenderTransaction.GetCardNumberMask(), response.AvailableBalance, CardAmount),
                                    "lorlaVel - Gift and Loyalty Processing",
                                    MessageBoxButtons.OK, MessageBoxIcon.Information,
                                    MessageBoxDefaultButton.Button1);
                                DialogResult = DialogResult.OK;
                                Close();
                            }
                        }
                        else
                        {
                            // For a gift balance check this shows the balance, lowers the amount
                            // to it when the balance is smaller, and leaves the dialog open.
                            MessageBox.Show(this,
                                string.Format("Current available balance on card {0} is {1:C}",
                                    tenderTransaction.GetCardNumberMask(), response.AvailableBalance),
                                "lorlaVel - Gift and Loyalty Processing", MessageBoxButtons.OK, MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1);
                            if (response.AvailableBalance < CardAmount)
                            {
                                CardAmount = response.AvailableBalance;
                                txtAmount.Text = response.AvailableBalance.ToString("f2");
                            }
                            btnApprove.Enabled = true;
                            btnCheckBalance.Enabled = true;
                        }
                        break;
                    // For Activate and Credit the status of the balance response alone decides the
                    // outcome; no further service call is made, and success closes with OK.
                    case TenderActions.Activate:
                        if (response.Status != PaymentEngine.CardRequestStatus.Approved)
                        {
                            MessageBox.Show(this,
                                string.Format("Unable to prepare card {0} for activation.",
                                    tenderTransaction.GetCardNumberMask()),
                                "lorlaVel - Gift and Loyalty Processing", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1);
                        }
                        else
                        {
                            // card was activated or amount was set
                            MessageBox.Show(this,
                                string.Format("Gift Card: {0} has been approved for ${1}.",
                                    tenderTransaction.GetCardNumberMask(), Math.Round(CardAmount, 2)),
                                "lorlaVel - Gift and Loyalty Processing",
                                MessageBoxButtons.OK, MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1);
                            DialogResult = DialogResult.OK;
                            Close();
                        }
                        break;
                    case TenderActions.Credit:
                        if (response.Status != PaymentEngine.CardRequestStatus.Approved)
                        {
                            MessageBox.Show(this,
                                string.Format("Unable to prepare card {0} for increment.",
                                    tenderTransaction.GetCardNumberMask()),
                                "lorlaVel - Gift and Loyalty Processing", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1);
                        }
                        else
                        {
                            // Success closes with OK and shows no message; a failure keeps the
                            // dialog open.
                            DialogResult = DialogResult.OK;
                            Close();
                        }
                        break;
                    case TenderActions.Charge:
                        if (response.Status != PaymentEngine.CardRequestStatus.Approved)
                        {
                            MessageBox.Show(this,
                                string.Format("Unable to prepare card {0} for charge.",
                                    tenderTransaction.GetCardNumberMask()),
                                "lorlaVel - Gift and Loyalty Processing", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1);
                        }
                        else
                        {
                            // For example, a balance of 12.50 against a charge of 20.00 warns,
                            // sets CardAmount and the box to 12.50, and keeps the dialog open; a
                            // second Approve then builds a 12.50 charge, which passes this test
                            // and is authorized. A zero balance with a zero amount is also stopped
                            // here, with its own warning.
                            var availableBalance = response.AvailableBalance;
                            if ((availableBalance < tenderTransaction.Amount)
                                || (availableBalance == 0 && tenderTransaction.Amount == 0))
                            {
                                if (availableBalance == 0 && tenderTransaction.Amount == 0)
                                {
                                    MessageBox.Show(this,
                                        string.Format(
                                            "Charge Warning: Tendering Amount is 0. Please make sure the total of the Ticket is more than $0 if GiftCard(s) are going to be used."),
                                        "lorlaVel - Gift and Loyalty Processing",
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                        MessageBoxDefaultButton.Button1);
                                }
                                else
                                {
                                    MessageBox.Show(this,
                                        string.Format(
                                            "Charge Warning: Card {0} has a current balance of {1:C}, which is not enough to cover the charge of {2:C}",
                                            tenderTransaction.GetCardNumberMask(), availableBalance,
                                            tenderTransaction.Amount),
                                        "lorlaVel - Gift and Loyalty Processing",
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                        MessageBoxDefaultButton.Button1);
                                }
                                CardAmount = response.AvailableBalance;
                                txtAmount.Text = response.AvailableBalance.ToString("f2");
                            }
                            else
                            {
                                // Only a positive amount is sent for authorization; a zero or
                                // negative amount that passes the balance test closes with OK
                                // without one, leaving TransactionCode unchanged.
                                if (tenderTransaction.Amount > 0)
                                {
                                    var authRsp = await _service.AuthorizeCardAsync(tenderTransaction, _cancelSource.Token).ConfigureAwait(true);
                                    if (!IsAuthorized(tenderTransaction, authRsp))
                                        break;
                                    _transCode = authRsp.TransactionCode;
                                }
                                DialogResult = DialogResult.OK;
                                Close();
                            }
                        }
                        break;
                }
            }
            finally
            {
                // Runs after every branch, including those that close the form; it enables both
                // action buttons only when no swipe is in progress and both boxes hold text.
                this.SetButtonState();
            }
        }

        #endregion

        #region *Functions*

        /// <summary>
        /// A hold that is not approved shows why and keeps the dialog open, so no charge is
        /// reported to the caller without one.
        /// </summary>
        private bool IsAuthorized(TenderTransaction tenderTransaction, PaymentEngine.CardResponse authRsp)
        {
            if (authRsp?.Status == PaymentEngine.CardRequestStatus.Approved)
                return true;
            MessageBox.Show(this,
                string.Format("Unable to authorize card {0} for charge. {1}",
                    tenderTransaction.GetCardNumberMask(), authRsp?.Message),
                "lorlaVel - Gift and Loyalty Processing", MessageBoxButtons.OK, MessageBoxIcon.Error,
                MessageBoxDefaultButton.Button1);
            return false;
        }

        /// <summary>
        /// Empties the number and restores the amount text from CardAmount; emptying the number
        /// fires TextChanged, which disables both action buttons.
        /// </summary>
        private void Clear()
        {
            txtCardNumber.Text = "";
            txtAmount.Text = CardAmount.ToString("f2");
            _cardCapture = null;
            txtCardNumber.BackColor = SystemColors.Window;
            // Restores the default button, which is null while a swipe is being collected.
            AcceptButton = _acceptButton;
        }

        #endregion

        #region *Events*

        private void btnClear_Click(object sender, EventArgs e)
        {
            Clear();
            txtCardNumber.Focus();
        }

        /// <summary>
        /// Collects a magnetic-stripe swipe that arrives as keystrokes. A start character typed
        /// into an empty or fully selected box begins the capture. Later characters go into
        /// _cardCapture while the box shows nothing. Enter ends the swipe, and the handler then
        /// parses the number with FinancialCard and clicks the default button.
        /// </summary>
        private void GiftCardForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (_captureCard)
            {
                if (e.KeyChar == '\r')  // End of card
                {
                    // Clearing the flag before setting the text lets the TextChanged from that
                    // assignment enable the buttons before the default button is clicked.
                    _captureCard = false;
                    _swiped = true;
                    FinancialCard card = new FinancialCard(_cardCapture);
                    txtCardNumber.Text = card.CardNumber.Trim();
                    txtCardNumber.BackColor = SystemColors.Window;
                    e.Handled = true;
                    AcceptButton = _acceptButton;
                    AcceptButton.PerformClick();
                }
                else
                {
                    _cardCapture = _cardCapture + e.KeyChar;
                    e.Handled = true;
                }
            }
            else
            {
                // '%' and ';' begin a magnetic-stripe track; typed into a partly filled number
                // that is not fully selected, they reach the text box as ordinary input.
                if (e.KeyChar == '%' || e.KeyChar == ';')
                {
                    if (txtCardNumber.Text.Length == 0 || txtCardNumber.SelectionLength == txtCardNumber.Text.Length)
                    {
                        txtCardNumber.Text = null;
                        // With no default button, the Enter that ends the swipe reaches this
                        // handler instead of being taken by the form as a default-button click.
                        AcceptButton = null;
                        _captureCard = true;
                        _cardCapture = e.KeyChar.ToString();
                        e.Handled = true;
                        // Tints the box so the cashier can see that a swipe is being collected.
                        txtCardNumber.BackColor = Color.FromArgb(255, 255, 166);
                    }
                }
                else
                {
                    // Any ordinary key means the number is now keyed, so the swipe flag and the
                    // capture are dropped and the default button is restored.
                    _swiped = false;
                    _cardCapture = null;
                    AcceptButton = _acceptButton;
                }
            }
        }

        private void txtCardNumber_Leave(object sender, EventArgs e)
        {
            // Leaving the box abandons an unfinished swipe, so keys typed there later are treated
            // as ordinary input.
            _captureCard = false;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Canceling the token ends any pending balance or authorization call, whose
            // OperationCanceledException ProcessGiftTransRequest ignores; Esc also lands here
            // because this button is the form's CancelButton.
            _cancelSource.Cancel(true);
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #endregion

        #region *Text Changes*

        private void txtCardNumber_TextChanged(object sender, EventArgs e)
        {
            SetButtonState();
        }

        private void SetButtonState()
        {
            // Only checks that the boxes hold text; whether the amount parses is left to
            // txtAmount_Validating.
            bool enabled = !_captureCard && txtCardNumber.Text.Length > 0 &&
                                       txtAmount.Text.Length > 0;
            btnCheckBalance.Enabled = enabled;
            btnApprove.Enabled = enabled;
        }


        private void ShowProgressBar(string msg)
        {
            // The designer gives the bar marquee style, so it only signals activity and has no
            // value to update.
            SetProgressBarStatus(true);

            lblStatus.Text = msg;
        }

        private void HideProgressBar()
        {
            SetProgressBarStatus(false);
        }

        private void SetProgressBarStatus(bool status)
        {
            progbarStatus.Enabled = status;
            progbarStatus.Visible = status;
            lblStatus.Enabled = status;
            lblStatus.Visible = status;
        }


        /// <summary>
        /// For Loyalty the transaction carries LoyaltyCardNumber and the loyalty type, otherwise
        /// the box's number as a gift card. In both cases the amount is CardAmount, which the
        /// Balance handling compares with the card's balance.
        /// </summary>
        private async void btnCheckBalance_Click(object sender, EventArgs e)
        {
            TenderTransaction transaction;
            if (Operation == Operations.Loyalty)
                transaction = new TenderTransaction(TenderTransactionType.Loyalty, TenderActions.Balance,
                    TenderCode, LoyaltyCardNumber, _swiped, CardAmount, CustomerCode);
            else
                transaction = new TenderTransaction(TenderTransactionType.Gift, TenderActions.Balance,
                    TenderCode, CardNumber, _swiped, CardAmount, CustomerCode);

            await ProcessGiftTransRequest("Checking balance...Press <Esc> to Cancel", transaction);
        }


        /// <summary>
        /// Runs when focus leaves the amount box, including when Approve or Check Balance is
        /// clicked, so the amount is checked and stored in _cardAmount before those handlers build
        /// a transaction.
        /// </summary>
        private void txtAmount_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            decimal newAmount;
            var parsed = decimal.TryParse(txtAmount.Text, out newAmount);
            DialogResult result = DialogResult.OK;
            if (!parsed)
            {
                result = MessageBox.Show(this,
                    "Unable to format value in Amount TextBox. Press Retry to re-enter value or Cancel to close loyalty tendering.",
                    "lorlaVel - Gift and Loyalty Processing",
                    MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            else if (newAmount < 0 && !IsReturn)
            {
                // Reached only for a negative amount outside a return; returns may enter negative
                // amounts.
                result = MessageBox.Show(this,
                    "Amount cannot be $0. Press Retry to re-enter value or Cancel to close loyalty tendering.",
                    "lorlaVel - Gift and Loyalty Processing", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1);
            }

            else if (Math.Abs(newAmount) > Math.Abs(_cardMax))
            {
                // Math.Abs compares sizes, so a negative return amount faces the same limit: with
                // CardMax 50, -60 fails and -40 passes.
                result =
                    MessageBox.Show(this,
                        string.Format(
                            "Amount of ${0} exceeds total Loyalty Card amount of ${1}. Press Retry to re-enter value or Cancel to close loyalty tendering.",
                            newAmount, Math.Round(_cardMax, 2, MidpointRounding.AwayFromZero)),
                        "lorlaVel - Gift and Loyalty Processing", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1);
            }
            // Retry keeps focus in the box through e.Cancel and resets the amount to zero. Cancel
            // closes the form. A valid value leaves result at OK and stores the parsed amount.
            if (result == DialogResult.Retry)
            {
                e.Cancel = true;
                _cardAmount = default(decimal);
                txtAmount.Text = @"0.00";
            }
            else if (result == DialogResult.Cancel)
            {
                Close();
            }
            else
            {
                _cardAmount = newAmount;
            }
        }

        #endregion

        private void txtAmount_TextChanged(object sender, EventArgs e)
        {
            SetButtonState();
        }

        private void btnViewCardNumber_MouseDown(object sender, MouseEventArgs e)
        {
            // Shows the number in plain text only while the button is held down; MouseUp masks it
            // again.
            txtCardNumber.UseSystemPasswordChar = false;
        }

        private void btnViewCardNumber_MouseUp(object sender, MouseEventArgs e)
        {
            txtCardNumber.UseSystemPasswordChar = true;
        }
    }
}
