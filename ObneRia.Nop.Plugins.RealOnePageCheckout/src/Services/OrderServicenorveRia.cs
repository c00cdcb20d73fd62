/*
 * Reads orders straight from the order repository. It finds either the newest order of the
 * customer in the current work context, or the first order that uses a given address for billing
 * or shipping. Both return null when nothing matches.
 */
using System.Linq;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Domain.Orders;
using Nop.Data;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Services
{
    public class OrderServicenorveRia : IOrderServicenorveRia
    {
        #region internal fields for the class
        private readonly IRepository<Order> _orderRepository;

        private readonly IWorkContext _workContext;
        #endregion

        #region ctor

        public OrderServicenorveRia(IRepository<Order> orderRepository,
            IWorkContext workContext)
        {
            _orderRepository = orderRepository;
            _workContext = workContext;
        }
        #endregion

        #region public methods

        public async Task<Order> GetMostRecentOrderForCustomerAsync(int customerId)
        {
            var currentCustomer = await _workContext.GetCurrentCustomerAsync();

            // Sorting by creation time descending makes the first row the newest order of the work
            // context's current customer.
            return await _orderRepository.Table
                .Where(order => order.CustomerId == currentCustomer.Id)
                .OrderByDescending(order => order.CreatedOnUtc)
                .FirstOrDefaultAsync();
        }

        public async Task<Order> GetOrderByAddressIdAsync(int addressId)
        {
            // There is no ordering, so when several orders share the address, which one comes back
            // is not fixed.
            return await _orderRepository.Table
                .Where(order => order.BillingAddressId == addressId || order.ShippingAddressId == addressId)
                .FirstOrDefaultAsync();
        }
        #endregion
    }
}
