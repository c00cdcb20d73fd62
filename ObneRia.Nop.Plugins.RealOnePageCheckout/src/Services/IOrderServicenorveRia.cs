/*
 * Order lookups for the checkout: a customer's most recent order, and the order using an address.
 */
using System.Threading.Tasks;
using Nop.Core.Domain.Orders;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Services
{
    public interface IOrderServicenorveRia
    {
        Task<Order> GetMostRecentOrderForCustomerAsync(int customerId);

        Task<Order> GetOrderByAddressIdAsync(int addressId);
    }
}
