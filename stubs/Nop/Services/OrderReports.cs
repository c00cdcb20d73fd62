// Stand-in for the host platform: the order reports the suite's product widgets call (best sellers,
// products bought together), computed from the orders' lines.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Domain.Orders;
using Nop.Data;

namespace Nop.Services.Orders
{
    public enum OrderByEnum
    {
        OrderByQuantity = 1,
        OrderByTotalAmount = 2
    }

    public class BestsellersReportLine
    {
        public int ProductId { get; set; }
        public decimal TotalAmount { get; set; }
        public int TotalQuantity { get; set; }
    }

    public interface IOrderReportService
    {
        Task<IPagedList<BestsellersReportLine>> BestSellersReportAsync(int categoryId = 0, int manufacturerId = 0, int storeId = 0, int vendorId = 0,
            DateTime? createdFromUtc = null, DateTime? createdToUtc = null, int billingCountryId = 0, OrderByEnum orderBy = OrderByEnum.OrderByQuantity,
            int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false);
        Task<int[]> GetAlsoPurchasedProductsIdsAsync(int storeId, int productId, int recordsToReturn = 5, bool visibleIndividuallyOnly = true, bool showHidden = false);
    }

    public class OrderReportService : IOrderReportService
    {
        private readonly IRepository<Order> _orderRepository;
        private readonly IRepository<OrderItem> _orderItemRepository;

        public OrderReportService(IRepository<Order> orderRepository, IRepository<OrderItem> orderItemRepository)
        {
            _orderRepository = orderRepository;
            _orderItemRepository = orderItemRepository;
        }

        private IQueryable<OrderItem> ItemsOfStore(int storeId) =>
            from oi in _orderItemRepository.Table
            join o in _orderRepository.Table on oi.OrderId equals o.Id
            where !o.Deleted && (storeId == 0 || o.StoreId == storeId)
            select oi;

        /// <summary>The products by quantity sold, or by amount.</summary>
        public Task<IPagedList<BestsellersReportLine>> BestSellersReportAsync(int categoryId = 0, int manufacturerId = 0, int storeId = 0, int vendorId = 0,
            DateTime? createdFromUtc = null, DateTime? createdToUtc = null, int billingCountryId = 0, OrderByEnum orderBy = OrderByEnum.OrderByQuantity,
            int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false)
        {
            // Only the store filter is applied; the category, manufacturer, vendor, date, billing
            // country and showHidden arguments are ignored, though nopCommerce filters by them.
            var lines = ItemsOfStore(storeId).ToList()
                .GroupBy(oi => oi.ProductId)
                .Select(g => new BestsellersReportLine { ProductId = g.Key, TotalAmount = g.Sum(oi => oi.Price), TotalQuantity = g.Sum(oi => oi.Quantity) });
            lines = orderBy == OrderByEnum.OrderByTotalAmount
                ? lines.OrderByDescending(l => l.TotalAmount).ThenBy(l => l.ProductId)
                : lines.OrderByDescending(l => l.TotalQuantity).ThenBy(l => l.ProductId);
            return Task.FromResult<IPagedList<BestsellersReportLine>>(new PagedList<BestsellersReportLine>(lines.ToList(), pageIndex, pageSize));
        }

        /// <summary>The other products of the orders that hold the product, most bought first.</summary>
        public Task<int[]> GetAlsoPurchasedProductsIdsAsync(int storeId, int productId, int recordsToReturn = 5, bool visibleIndividuallyOnly = true, bool showHidden = false)
        {
            // The visibleIndividuallyOnly and showHidden arguments are ignored here, unlike in
            // nopCommerce.
            var items = ItemsOfStore(storeId).ToList();
            var orderIds = items.Where(oi => oi.ProductId == productId).Select(oi => oi.OrderId).ToHashSet();
            return Task.FromResult(items.Where(oi => orderIds.Contains(oi.OrderId) && oi.ProductId != productId)
                .GroupBy(oi => oi.ProductId)
                .OrderByDescending(g => g.Sum(oi => oi.Quantity)).ThenBy(g => g.Key)
                .Select(g => g.Key).Take(recordsToReturn).ToArray());
        }
    }
}
