using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Managers
{
    /// <summary>
    /// Throttles repeated order attempts of the current customer.
    /// </summary>
    public interface ISecurityRequestManager
    {
        /// <summary>
        /// Counts an attempt; returns the warning to show when the customer must wait, else an empty string.
        /// </summary>
        Task<string> CheckAttemptsAsync();

        Task ResetAttemptsAsync();
    }
}
