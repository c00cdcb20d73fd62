namespace ObneRia.Nop.Conditions.Domain;

public enum ProductConditionProperty
{
    /// <summary>
    /// Zero is the unset value; the others follow in the order the model builder lists them.
    /// </summary>
    Default = 0,
    Category,
    Manufacturer,
    ProductAgeHours,
    DiscountAmmount,
    DiscountPercentage,
    PriceDifferenceAmmount,
    PriceDifferencePercentage,
    MinPrice,
    Quantity,
    PreOrder,
    FreeShipping,
    HasSpecialPrice,
    MarkedAsNew,
    Vendor,
    Name,
    ShippingEnabled,
    IsInCart,
    IsInWishlist,
    CallForPrice
}
