/*
 * Maps each cart action onto the engine. The six commands are POSTed as JSON bodies to the root
 * plus the action name through one private helper. The two reads are GETs whose query carries the
 * device and store codes from LoyaltyService.Query. The root comes from LoyaltyService and ends
 * with "Carts/", so "Calculate" becomes .../Carts/Calculate.
 */
using System;
using System.Threading.Tasks;

namespace lorlaVel.Connectors.LoyaltyEngine
{
    /// <summary>
    /// Cart pricing and its life cycle: "api/v4/{key}/Carts/...".
    /// </summary>
    public class CartResource
    {
        private readonly RestClient _client;
        private readonly string _root;

        /// <summary>
        /// The constructor is internal, so only code in this assembly, such as LoyaltyService, can
        /// build this resource with its root.
        /// </summary>
        internal CartResource(RestClient client, string root)
        {
            _client = client;
            _root = root;
        }

        private Task<TResponse> PostAsync<TCommand, TResponse>(string action, TCommand command)
        {
            return _client.PostAsync<TCommand, TResponse>(new RestRequest<TCommand>(_root + action, command));
        }

        public Task<CalculatedCart> CalculateAsync(CalculateCartCommand command) => PostAsync<CalculateCartCommand, CalculatedCart>("Calculate", command);

        public Task<CartApproval> ApproveAsync(ApproveCartCommand command) => PostAsync<ApproveCartCommand, CartApproval>("Approve", command);

        public Task<CartCommitment> CommitAsync(CommitCartCommand command) => PostAsync<CommitCartCommand, CartCommitment>("Commit", command);

        public Task<CartCommitment> SubmitAsync(SubmitCartCommand command) => PostAsync<SubmitCartCommand, CartCommitment>("Submit", command);

        public Task<CalculatedCart> AccrueAsync(AccrueCartCommand command) => PostAsync<AccrueCartCommand, CalculatedCart>("Accrue", command);

        public Task<CommandResponse> CancelAsync(CancelCartCommand command) => PostAsync<CancelCartCommand, CommandResponse>("Cancel", command);

        public Task<CalculatedCart> GetAsync(Guid cartUid, string deviceCode, string storeCode)
        {
            // The Guid is appended in its default hyphenated 36-character form, and the device
            // query follows a '?'.
            return _client.GetAsync<CalculatedCart>(_root + cartUid + "?" + LoyaltyService.Query(deviceCode, storeCode));
        }

        public Task<CalculatedCart> GetBySourceExternalIdAsync(string sourceExternalId, string deviceCode, string storeCode)
        {
            // A null id is sent as an empty value. The device query follows an '&' because this
            // route already has a query.
            return _client.GetAsync<CalculatedCart>(_root + "BySourceExternalId?sourceExternalId=" + Uri.EscapeDataString(sourceExternalId ?? "") + "&" + LoyaltyService.Query(deviceCode, storeCode));
        }
    }
}
