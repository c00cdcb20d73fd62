namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Controllers
{
    /// <summary>
    /// Carries a single flag saying whether reward points should be used.
    /// </summary>
    public class UseRewardPointsModel
    {
        public bool UseRewardPoints { get; set; }
    }
}
