/*
 * Throttles rapid order placement per customer, using in-memory attempt records keyed by customer
 * id. CheckAttemptsAsync finds or creates the current customer's record. While a penalty lasts, it
 * returns the localized warning. Otherwise it logs the attempt and starts a penalty once five
 * quick repeats pile up. An empty string means the attempt may proceed. ResetAttemptsAsync clears
 * that customer's count and penalty.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Security;
using Nop.Services.Localization;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Managers
{
    public class SecurityRequestManager : ISecurityRequestManager
    {
        #region internal fields for the class
        /// <summary>
        /// Static, so every manager instance shares the same per-customer records. Entries are only
        /// added, never removed.
        /// </summary>
        private static readonly IDictionary<int, UserAttemptInfo> UserAttemptInfoDictionary =
                    new ConcurrentDictionary<int, UserAttemptInfo>();

        private readonly ILocalizationService _localizationService;
        private readonly IWorkContext _workContext;
        private readonly OrderSettings _orderSettings;
        #endregion

        #region ctor
        public SecurityRequestManager(ILocalizationService localizationService,
            IWorkContext workContext,
            OrderSettings orderSettings)
        {
            _localizationService = localizationService;
            _workContext = workContext;
            _orderSettings = orderSettings;
        }
        #endregion

        #region public methods

        public async Task<string> CheckAttemptsAsync()
        {
            var userAttemptInfo = await this.GetUserAttemptInfoAsync();
            var currentTimeUtc = DateTime.UtcNow;

            var warningMessage = await _localizationService.GetResourceAsync("Checkout.MinOrderPlacementAttemptInterval",
               (await _workContext.GetWorkingLanguageAsync()).Id,
               defaultValue: "Please wait several seconds before placing a new order!");

            // During a penalty the attempt is not recorded, so the count cannot grow and the
            // penalty start does not move.
            if (userAttemptInfo.IsPenalized(currentTimeUtc))
            {
                return warningMessage;
            }

            userAttemptInfo.CheckAbuseAttempt(currentTimeUtc);

            // The penalty begins on the attempt that reaches the fifth quick repeat, and that
            // attempt already gets the warning.
            return userAttemptInfo.ShouldPenalize(currentTimeUtc) ? warningMessage : string.Empty;
        }

        public async Task ResetAttemptsAsync()
        {
            var userAttemptInfo = await this.GetUserAttemptInfoAsync();
            userAttemptInfo.ResetAttempts();
        }
        #endregion

        #region private methods
        private async Task<UserAttemptInfo> GetUserAttemptInfoAsync()
        {
            var customer = await _workContext.GetCurrentCustomerAsync();
            var customerId = customer.Id;

            if (!UserAttemptInfoDictionary.ContainsKey(customerId))
            {
                // The interval from order settings is fixed into the record when it is created;
                // later setting changes do not reach existing records.
                var userAttemptInfo = new UserAttemptInfo(_orderSettings.MinimumOrderPlacementInterval);
                UserAttemptInfoDictionary.Add(customerId, userAttemptInfo);
            }

            return UserAttemptInfoDictionary[customerId];
        }
        #endregion
    }

    internal class UserAttemptInfo
    {
        #region fields for the class
        private const int ALLOWED_ABUSE_ATTEMPTS = 5;
        private const int NORMAL_ATTEMPT_INTERVAL_SECOND_THRESHOLD = 2;

        private bool _isPenalized;
        private int _abuseAttempts;
        private DateTime _lastAttemptTime;
        private DateTime _penaltyStartTime;

        private readonly int _minimumOrderPlacementInterval;
        #endregion

        #region ctor
        public UserAttemptInfo(int minimumOrderPlacementInterval)
        {
            _minimumOrderPlacementInterval = minimumOrderPlacementInterval;
            _abuseAttempts = 0;
        }
        #endregion

        #region public methods

        public bool IsPenalized(DateTime utcNow)
        {
            if (!_isPenalized)
            {
                return false;
            }

            // Example: with an interval of 30 and a penalty started at 12:00:00, calls before
            // 12:00:30 return true.
            if (_penaltyStartTime.AddSeconds(_minimumOrderPlacementInterval) > utcNow)
            {
                return true;
            }

            // Once the penalty expires, the penalty and count clear but the last attempt time
            // stays, so the next quick attempt still counts.
            ResetAttempts();
            return false;
        }

        public void CheckAbuseAttempt(DateTime utcNow)
        {
            var lastRequestIntervalSeconds = (utcNow - _lastAttemptTime).TotalSeconds;

            // The very first attempt has no predecessor and only records its time.
            if (_lastAttemptTime != default(DateTime))
            {
                // Example: attempts at 0, 1, 2, 3, 4 and 5 seconds give five gaps of one second
                // each, so the count reaches five.
                if (lastRequestIntervalSeconds <= NORMAL_ATTEMPT_INTERVAL_SECOND_THRESHOLD)
                {
                    _abuseAttempts++;
                }
            }

            _lastAttemptTime = utcNow;
        }

        public bool ShouldPenalize(DateTime utcNow)
        {
            if (_abuseAttempts < ALLOWED_ABUSE_ATTEMPTS)
            {
                return false;
            }

            _isPenalized = true;
            _penaltyStartTime = utcNow;

            return true;
        }

        public void ResetAttempts()
        {
            _isPenalized = false;
            _abuseAttempts = 0;
            _penaltyStartTime = default(DateTime);
        }
        #endregion
    }
}
