/*
 * Thin wrappers over RestClient for the grid API. Each resource stores the shared client and a
 * root made by appending its own segment to the caller's root, and each method sends one request.
 * The resources read queued remote commands and post their results back, and they fetch product
 * field schemas, a variant by code and all inventory locations. Roots are plain string
 * concatenation, so the root passed in must already end with '/' for the segment to form its own
 * path part.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using lorlaVel.Connectors.Grid.Batches;
using lorlaVel.Connectors.Grid.Inventory;
using lorlaVel.Connectors.Grid.Products;

namespace lorlaVel.Connectors.Grid
{
    public class RemoteCommandResource
    {
        private readonly RestClient _client;
        private readonly string _root;

        public RemoteCommandResource(RestClient client, string root)
        {
            _client = client;
            // This root has no trailing slash: the list request uses it as is, and the results
            // route adds "/Results" itself.
            _root = root + "RemoteCommands";
        }

        /// <summary>
        /// The queued commands that have no results yet.
        /// </summary>
        public async Task<IEnumerable<RemoteCommand>> GetRemoteCommandsAsync()
        {
            // The result is awaited rather than returned directly because a Task<List<T>> cannot
            // be returned as a Task<IEnumerable<T>>. The list itself is handed back unchanged.
            return await _client.GetAsync<List<RemoteCommand>>(new RestRequest(_root)).ConfigureAwait(false);
        }

        public Task SaveRemoteCommandResultsAsync(SaveRemoteCommandResultsCommand command)
        {
            return _client.PostAsync(new RestRequest<SaveRemoteCommandResultsCommand>(_root + "/Results", command));
        }
    }

    public class ProductResource
    {
        private readonly RestClient _client;
        private readonly string _root;

        public ProductResource(RestClient client, string root)
        {
            _client = client;
            _root = root + "Products/";
        }

        public async Task<IEnumerable<ProductFieldSchema>> GetProductFieldSchemasAsync()
        {
            return await _client.GetAsync<List<ProductFieldSchema>>(new RestRequest(_root + "FieldSchemas")).ConfigureAwait(false);
        }
    }

    public class ProductVariantResource
    {
        private readonly RestClient _client;
        private readonly string _root;

        public ProductVariantResource(RestClient client, string root)
        {
            _client = client;
            _root = root + "ProductVariants/";
        }

        /// <summary>
        /// The variant whose product code is given, or null when the grid holds none.
        /// </summary>
        public Task<ProductVariant> GetByCodeAsync(string code)
        {
            // A null code is sent as an empty value. The code is escaped, so a code such as A&B
            // travels as A%26B instead of splitting the query.
            return _client.GetAsync<ProductVariant>(new RestRequest(_root + "ByCode?code=" + Uri.EscapeDataString(code ?? "")));
        }
    }

    public class InventoryResource
    {
        private readonly RestClient _client;
        private readonly string _root;

        public InventoryResource(RestClient client, string root)
        {
            _client = client;
            _root = root + "InventoryLocations";
        }

        public async Task<IEnumerable<InventoryLocation>> GetAllInventoryLocationsAsync()
        {
            return await _client.GetAsync<List<InventoryLocation>>(new RestRequest(_root)).ConfigureAwait(false);
        }
    }
}
