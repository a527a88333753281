/*
 * Keeps the app's premium entitlement and its localized store price in sync with the platform
 * in-app billing store. Both are cached in Preferences so they are available before any store
 * call. InitialiseAsync reconciles silently at start-up, Purchase_PremiumAsync runs the buy flow
 * after a confirmation popup, and PurchaseRestoreAsync re-reads owned items when asked and reports
 * the outcome. Each of the three opens its own billing connection and closes it in a finally
 * block, so none relies on another having connected first. They acknowledge unacknowledged
 * purchases before deciding entitlement, write purchase JSON under "Diagnostics_" keys, and change
 * premium only through HasPremium so its event fires.
 */
using Plugin.InAppBilling;
using Debate.Services.Interfaces;
using Debate.ViewModels;
using Debate.ViewModels.Popups;

namespace Debate.Services
{
    public class PurchaseService : IPurchaseService
    {
        public event EventHandler HasPremiumChanged;
        public event EventHandler PremiumPriceChanged;
        /// <summary>
        /// Read once when the service is constructed, so a premium state saved in an earlier
        /// session is reported immediately, even offline or where billing is unsupported.
        /// </summary>
        private bool _premium = Preferences.Get("Premium", false);
        public bool HasPremium
        {
            get
            {
                return _premium;
            }
            set
            {
                // Returning on an unchanged value limits Preferences writes and HasPremiumChanged
                // to real transitions, so a reconciliation that agrees with the cache raises
                // nothing.
                if (_premium == value)
                    return;

                _premium = value;
                Preferences.Set("Premium", value);
                // Handlers are invoked through the main thread because this is set from async
                // billing continuations; the setter does not await the returned task.
                MainThread.InvokeOnMainThreadAsync(() =>
                {
                    HasPremiumChanged?.Invoke(this, EventArgs.Empty);
                });
            }
        }
        /// <summary>
        /// Starts from the last cached price, or an empty string before any price was fetched;
        /// Purchase_PremiumAsync treats empty as a cue to show the generic accept text.
        /// </summary>
        private string _premiumPrice = Preferences.Get("PremiumPrice", "");
        public string PremiumPrice
        {
            get
            {
                return _premiumPrice;
            }
            set
            {
                if (_premiumPrice == value)
                    return;

                _premiumPrice = value;
                // Unlike HasPremiumChanged, this event is raised synchronously on the calling
                // thread, and before the new price is persisted.
                PremiumPriceChanged?.Invoke(this, EventArgs.Empty);
                Preferences.Set("PremiumPrice", value);
            }
        }

        public bool HasPurchasesAvailable
        {
            get
            {
                // False once premium is owned, so purchase options can be hidden; also false on
                // platforms without billing support.
                return CrossInAppBilling.IsSupported && !HasPremium;
            }
        }

        // Keep these up to date with Developer Console!
        private const string PURCHASEITEM_PREMIUM = "premium_packs";

        public async Task InitialiseAsync()
        {
            // Returns before the try block, so no connection is opened and no disconnect is
            // attempted.
            if (!CrossInAppBilling.IsSupported)
                return;

            IInAppBilling billing = CrossInAppBilling.Current;
            try
            {
                // A failed connection returns from inside the try, so the finally still calls
                // DisconnectAsync; no alert is shown because the user did not start this flow.
                if (!await billing.ConnectAsync(true))
                    return;

                // Listing purchases refer to non-consumable and subscriptions WE find the ones we already own...
                var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);
                // Acknowledges each unacknowledged purchase concurrently and writes the success
                // flag of the first finalize result back onto the purchase object. This must come
                // before the hasPremium check below, which reads IsAcknowledged. A null purchase
                // list awaits an empty set instead of throwing.
                await Task.WhenAll(purchases?
                    .Where(m => m.IsAcknowledged == false)
                    .Select(async m => m.IsAcknowledged = (await billing.FinalizePurchaseAsync(m.TransactionIdentifier)).First().Item2) ?? []);
                purchases?
                    .ToList()
                    .ForEach(m => Preferences.Set($"Diagnostics_{m.ProductId}", m.OriginalJson));
                // A pending payment is announced, but the pending item does not count as premium
                // below, since only Purchased or Restored states qualify.
                if (purchases?.Any(m => m.State == PurchaseState.PaymentPending) ?? false)
                {
                    await Ioc.GetService<IViewService>().DisplayAlertAsync(Resources.Strings.GeneralText.Purchase_Pending_Title, Resources.Strings.GeneralText.Purchase_Pending_Message, Resources.Strings.GeneralText.Purchase_Pending_Close);
                }

                // Fecth the price of the premium package
                var response = await billing.GetProductInfoAsync(ItemType.InAppPurchase, PURCHASEITEM_PREMIUM);
                // If the product lookup returns nothing, the price becomes null rather than
                // keeping the cached value.
                this.PremiumPrice = response?.FirstOrDefault()?.LocalizedPrice;

                // Premium requires the premium product in Purchased or Restored state with
                // acknowledgement true or unknown (null). Example: a Purchased item whose finalize
                // returned false yields false, which revokes a cached premium.
                var hasPremium = purchases?.Any(p => p.ProductId == PURCHASEITEM_PREMIUM && (p.State == PurchaseState.Purchased || p.State == PurchaseState.Restored) && ((p.IsAcknowledged) ?? true)) ?? false;

                // During initialisation we dont show the purchased dialog for premium as we dont know if user cancelled...
                if (hasPremium != HasPremium)
                {
                    // The flag changes before the delay so listeners react at once; only the alert
                    // is postponed, and the connection stays open until the alert is dismissed
                    // because DisconnectAsync waits in finally.
                    this.HasPremium = hasPremium;
                    if (hasPremium)
                    {
                        await Task.Delay(10000); // Wait until Visiting a screen which extracts the questions ~10seconds
                        await Ioc.GetService<IViewService>().DisplayAlertAsync(Resources.Strings.GeneralText.Purchase_Restore_Success_Title, Resources.Strings.GeneralText.Purchase_Restore_Success_Message, Resources.Strings.GeneralText.Purchase_Restore_Success_Close);
                    }
                    else
                    {
                        await Task.Delay(10000); // Wait until Visiting a screen which extracts the questions ~10seconds
                        await Ioc.GetService<IViewService>().DisplayAlertAsync(Resources.Strings.GeneralText.Purchase_Restore_Fail_Title, Resources.Strings.GeneralText.Purchase_Restore_Fail_Message_Cancelled, Resources.Strings.GeneralText.Purchase_Restore_Fail_Close);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures here are only tracked, never shown to the user.
                Ioc.GetService<IAnalyticsService>().TrackError(ex);
            }
            finally
            {
                await billing.DisconnectAsync();
            }
        }

        public async Task Purchase_PremiumAsync()
        {
            if (!CrossInAppBilling.IsSupported)
                return;

            // The popup's accept button shows the cached localized price when there is one,
            // otherwise the generic accept text.
            var model = new MessagePromptPopupViewModel
            {
                Title = Resources.Strings.GeneralText.Purchase_Premium_Title,
                Message = Resources.Strings.GeneralText.Purchase_Premium_Message,
                Close = Resources.Strings.GeneralText.Purchase_Premium_Close,
                Accept = string.IsNullOrEmpty(this.PremiumPrice) ? Resources.Strings.GeneralText.Purchase_Premium_Accept : this.PremiumPrice
            };
            await Ioc.GetService<IViewService>().PushAndWaitPopupAsync(model);
            // Dismissing the popup returns before connecting, so the store is never contacted.
            if (!model.Accepted)    // If user cancelled off screen
                return;

            IInAppBilling billing = CrossInAppBilling.Current;
            try
            {
                if (!await billing.ConnectAsync(true))
                {
                    await Ioc.GetService<IViewService>().DisplayAlertAsync(Resources.Strings.GeneralText.Purchase_Error_Title, Resources.Strings.GeneralText.Purchase_Error_Message_Connection, Resources.Strings.GeneralText.Purchase_Error_Close);
                    return;
                }

                // All of our items, one-time products and subscription products where not restored or error occured...
                var response = await billing.GetProductInfoAsync(ItemType.InAppPurchase, PURCHASEITEM_PREMIUM);
                // A null or empty product lookup is turned into an exception so the catch below
                // shows its message and tracks it like any other failure.
                if (response == null || !response.Any())
                {
                    throw new Exception("Product info not found.");
                }

                // Attempt purchase, we may visit pending screen potentially, or visit back due to going onto google pay
                var purchase = await billing.PurchaseAsync(PURCHASEITEM_PREMIUM, ItemType.InAppPurchase);
                // Only Purchased or Restored results grant premium; any other state, such as a
                // pending payment, leaves HasPremium unchanged and shows nothing.
                if (purchase.State == PurchaseState.Purchased || purchase.State == PurchaseState.Restored)
                {
                    // I believe this generally takes a while to be acknowledged
                    var acknowledged = false;
                    // Always loops three times, but once a finalize succeeds the || short-circuits
                    // and no further calls are made. Example: false then true gives two calls and
                    // acknowledged true.
                    for (var i = 0; i < 3; i++)
                    {
                        acknowledged = acknowledged || (await billing.FinalizePurchaseAsync(purchase.TransactionIdentifier)).First().Item2;
                    }
                    // Premium is still granted after this alert; the next InitialiseAsync or
                    // PurchaseRestoreAsync retries acknowledgement and excludes the item if it is
                    // still unacknowledged.
                    if (!acknowledged)
                    {
                        await Ioc.GetService<IViewService>().DisplayAlertAsync(Resources.Strings.GeneralText.Purchase_Incomplete_Title, Resources.Strings.GeneralText.Purchase_Incomplete_Message, Resources.Strings.GeneralText.Purchase_Incomplete_Close);
                    }
                    this.HasPremium = true;
                    // No need to restore from here the background work will make sure it has the answers anyway...

                    Preferences.Set($"Diagnostics_{purchase.ProductId}", purchase.OriginalJson);
                }
            }
            catch (Exception ex)
            {
                // The exception message is shown as is, including the product-not-found message
                // thrown above.
                await Ioc.GetService<IViewService>().DisplayAlertAsync(Resources.Strings.GeneralText.Purchase_Error_Title, ex.Message, Resources.Strings.GeneralText.Purchase_Error_Close);
                Ioc.GetService<IAnalyticsService>().TrackError(ex);
            }
            finally
            {
                await billing.DisconnectAsync();
            }
        }

        //We cant do plural purchases? Individual ones...
        public async Task PurchaseRestoreAsync()
        {
            if (!CrossInAppBilling.IsSupported)
                return;
            // Collects a trail of outcomes, e.g. "RestorePurchase:-NoPurchases", which the finally
            // stores under "Diagnostics_Restore" on every path inside the try, including early
            // returns and errors.
            var diagnostics = "RestorePurchase:";
            IInAppBilling billing = CrossInAppBilling.Current;
            try
            {
                if (!await billing.ConnectAsync(true))
                {
                    diagnostics += "-FailedConnection";
                    await Ioc.GetService<IViewService>().DisplayAlertAsync(Resources.Strings.GeneralText.Purchase_Restore_Error_Title, Resources.Strings.GeneralText.Purchase_Restore_Error_Message_Connection, Resources.Strings.GeneralText.Purchase_Restore_Error_Close);
                    return;
                }

                var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);
                // An empty list ends the restore without touching HasPremium, so a cached premium
                // stays as it was.
                if (purchases == null || !purchases.Any())
                {
                    diagnostics += "-NoPurchases";
                    await Ioc.GetService<IViewService>().DisplayAlertAsync(Resources.Strings.GeneralText.Purchase_Restore_Fail_Title, Resources.Strings.GeneralText.Purchase_Restore_Fail_Message, Resources.Strings.GeneralText.Purchase_Restore_Fail_Close);
                    return;
                }

                // Blockers to granting content in some instances, make sure to always acknowledge...
                await Task.WhenAll(purchases?
                    .Where(m => m.IsAcknowledged == false)
                    .Select(async m => m.IsAcknowledged = (await billing.FinalizePurchaseAsync(m.TransactionIdentifier)).First().Item2) ?? []);

                // Uses the same entitlement rule as InitialiseAsync but assigns unconditionally,
                // so a restore can clear premium as well as grant it.
                this.HasPremium = purchases?.Any(p => p.ProductId == PURCHASEITEM_PREMIUM && (p.State == PurchaseState.Purchased || p.State == PurchaseState.Restored) && ((p.IsAcknowledged) ?? true)) ?? false;
                foreach (var purchase in purchases)
                {
                    Preferences.Set($"Diagnostics_{purchase.ProductId}", purchase.OriginalJson);
                    diagnostics += $"----PURCHASE (ProductId:{purchase.ProductId} State:{purchase.State} TransactionIdentifier:{purchase.TransactionIdentifier} IsAcknowledged:{purchase.IsAcknowledged}---- ";
                }
                if (this.HasPremium)
                {
                    await Ioc.GetService<IViewService>().DisplayAlertAsync(Resources.Strings.GeneralText.Purchase_Restore_Success_Title, Resources.Strings.GeneralText.Purchase_Restore_Success_Message, Resources.Strings.GeneralText.Purchase_Restore_Success_Close);
                }
                else
                {
                    // Chooses the failure text by the premium item's state: cancelled or failed
                    // first, then any other state such as pending, and the generic message when
                    // the premium product is absent.
                    if (purchases.Any(m => m.ProductId == PURCHASEITEM_PREMIUM && (m.State == PurchaseState.Canceled || m.State == PurchaseState.Failed)))
                    {
                        await Ioc.GetService<IViewService>().DisplayAlertAsync(Resources.Strings.GeneralText.Purchase_Restore_Fail_Title, Resources.Strings.GeneralText.Purchase_Restore_Fail_Message_Cancelled, Resources.Strings.GeneralText.Purchase_Restore_Fail_Close);
                    }
                    // Edge Case
                    else if (purchases.Any(m => m.ProductId == PURCHASEITEM_PREMIUM))
                    {
                        await Ioc.GetService<IViewService>().DisplayAlertAsync(Resources.Strings.GeneralText.Purchase_Restore_Fail_Title, Resources.Strings.GeneralText.Purchase_Restore_Fail_Message_Pending, Resources.Strings.GeneralText.Purchase_Restore_Fail_Close);
                    }
                    // General Case
                    else
                    {
                        await Ioc.GetService<IViewService>().DisplayAlertAsync(Resources.Strings.GeneralText.Purchase_Restore_Fail_Title, Resources.Strings.GeneralText.Purchase_Restore_Fail_Message, Resources.Strings.GeneralText.Purchase_Restore_Fail_Close);
                    }
                }
            }
            catch (Exception ex)
            {
                await Ioc.GetService<IViewService>().DisplayAlertAsync(Resources.Strings.GeneralText.Purchase_Restore_Error_Title, ex.Message, Resources.Strings.GeneralText.Purchase_Restore_Error_Close);
                // Errors here go into the diagnostics trail rather than to analytics.
                diagnostics += "-Error:" + ex.Message;
            }
            finally
            {
                await billing.DisconnectAsync();
                Preferences.Set("Diagnostics_Restore", diagnostics);
            }
        }
    }
}
