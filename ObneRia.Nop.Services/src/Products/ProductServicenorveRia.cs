/*
 * Updates a batch of products in one repository call, then publishes an entity-updated event for
 * each product. The events are awaited one at a time in list order, so handlers run only after the
 * whole batch is saved. If the update throws, no event is published.
 */
using Nop.Core.Domain.Catalog;
using Nop.Core.Events;
using Nop.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObneRia.Nop.Services.Products
{
    public class ProductServicenorveRia : IProductServicenorveRia
    {
        #region Fields

        private readonly IRepository<Product> _productRepository;
        private readonly IEventPublisher _eventPublisher;

        #endregion

        #region Constructors

        public ProductServicenorveRia(
            IRepository<Product> productRepository,
            IEventPublisher eventPublisher)
        {
            _productRepository = productRepository;
            _eventPublisher = eventPublisher;
        }

        #endregion

        #region Public methods

        public async Task UpdateBulkAsync(IList<Product> products)
        {
            await _productRepository.UpdateAsync(products);

            foreach(var product in products)
            {
                await _eventPublisher.EntityUpdatedAsync(product);
            }

        }

        #endregion
    }
}
