/*
 * Runs the purchase flow for the World Issues pack against the in-process billing store, which
 * AppTest empties before each test. Tests fill Store.Products, NextPurchase or Purchases before
 * starting or restoring. They then read the pack's lines on the main screen to see whether the
 * lock icon and the "(no ads)" button remain. Alerts are waited for by message and answered by
 * button.
 */
using Plugin.InAppBilling;

namespace Debate.Tests;

public class PremiumTests : AppTest
{
	/// <summary>
	/// The lock icon line, as the screen shows it for a locked pack.
	/// </summary>
	const string Lock = "(materialicons_lock_open_fill_24.png)";

	/// <summary>
	/// Always the premium_packs product with the same transaction id and not yet acknowledged. Only
	/// the state varies.
	/// </summary>
	static InAppBillingPurchase Premium(PurchaseState state) => new() { TransactionIdentifier = "t1", ProductId = "premium_packs", State = state, IsAcknowledged = false };

	/// <summary>The premium pack's lines, from the line before its name (its badge or icon) to its button.</summary>
	string WorldIssues()
	{
		// The result reads like "(icon)|World Issues|description|[Play]". If no line starts with
		// "[", FindIndex gives -1, so Take(0) leaves only the line before the name.
		var lines = Host.Screen().SkipWhile(l => l.Text != "World Issues").Select(l => l.Text).ToList();
		var before = Host.Screen().TakeWhile(l => l.Text != "World Issues").Last().Text;
		return before + "|" + string.Join("|", lines.Take(lines.FindIndex(t => t.StartsWith("[")) + 1));
	}

	void Alert(string message, string button)
	{
		Host.WaitFor(message);
		Host.Answer(button);
	}

	[Fact]
	public void PremiumPackAsksThenTheStoreSellsNothingAndItStaysLocked()
	{
		StartOnMain();
		Assert.Contains(Lock, WorldIssues());
		Assert.EndsWith("[Play (no ads)]", WorldIssues());

		Host.Tap("Play (no ads)");
		Host.WaitFor("Premium Upgrade");
		Host.Tap("Watch intro ad?");
		Host.WaitFor("Oh no!");
		// With Store.Products empty, the purchase ends in this alert and the pack stays locked.
		Alert("Product info not found.", "Ok!");

		// A short pause lets any navigation after the alert settle before the top page is checked.
		Thread.Sleep(300);
		Assert.IsType<Views.MainPage>(Host.Top);
		Assert.Contains(Lock, WorldIssues());
	}

	[Fact]
	public void CloseStaysSettingsAsksTheSameAndRestoreFindsNothing()
	{
		StartOnMain().Tap("Play (no ads)");
		Host.WaitFor("Premium Upgrade");
		Host.Tap("Cancel");
		Thread.Sleep(300);
		Assert.IsType<Views.MainPage>(Host.Top);

		Host.Tap("materialicons_settings_fill_40.png");
		Host.Tap(Host.WaitFor("Purchase"));
		Host.WaitFor("Premium Upgrade");
		Host.Tap("Watch intro ad?");
		Alert("Product info not found.", "Ok!");

		Host.Tap("Restore purchases");
		Alert("Nothing to restore.", "Ok!");
		Assert.True(Host.Shows("[Purchase]") && Host.Shows("[Restore purchases]"));
	}

	[Fact]
	public void BuyingUnlocksThePremiumPacksForGood()
	{
		// The dialog shows LocalizedPrice as a button; tapping it completes NextPurchase as
		// purchased.
		Store.Products.Add(new() { ProductId = "premium_packs", LocalizedPrice = "$2.99" });
		Store.NextPurchase = Premium(PurchaseState.Purchased);
		StartOnMain().Tap("Play (no ads)");
		Host.WaitFor("Premium Upgrade");
		Host.Tap("$2.99");
		Host.WaitFor("materialicons_home_fill_24.png");

		// The unlock is checked both on going back and after a restart with the same data folder,
		// so it must be stored.
		foreach (var restart in new[] { false, true })
		{
			if (restart)
				StartOnMain();
			else
				Host.Back();
			Assert.DoesNotContain(Lock, WorldIssues());
			Assert.EndsWith("|[Play]", WorldIssues());
			Host.Tap("materialicons_settings_fill_40.png");
			Host.WaitFor("Email us");
			Assert.False(Host.Shows("[Purchase]") || Host.Shows("[Restore purchases]"));
		}
	}

	[Fact]
	public void RestoreReportsCancelledPendingThenUnlocks()
	{
		StartOnMain().Tap("materialicons_settings_fill_40.png");
		// Each state gets its own message. Only Restored unlocks, and its alert is dismissed with
		// "Thanks!".
		foreach (var (state, message) in new[] {
			(PurchaseState.Canceled, Resources.Strings.GeneralText.Purchase_Restore_Fail_Message_Cancelled),
			(PurchaseState.PaymentPending, Resources.Strings.GeneralText.Purchase_Restore_Fail_Message_Pending),
			(PurchaseState.Restored, "Premium purchase successfully restored.") })
		{
			Store.Purchases.Clear();
			Store.Purchases.Add(Premium(state));
			Host.Tap(Host.WaitFor("Restore purchases"));
			Alert(message, message.StartsWith("Premium") ? "Thanks!" : "Ok!");
		}
		Thread.Sleep(300);
		Assert.False(Host.Shows("[Purchase]") || Host.Shows("[Restore purchases]"));
		Host.Back();
		Assert.EndsWith("|[Play]", WorldIssues());
	}

	[Fact]
	public void AtStartAPendingPurchaseWarnsAndAnOwnedOneIsPremium()
	{
		// A pending purchase found at start raises a warning and leaves the pack locked. After
		// Reset, a purchased one unlocks it at start.
		Store.Purchases.Add(Premium(PurchaseState.PaymentPending));
		Start();
		Alert("Payment Pending", "Return");
		Assert.Contains(Lock, WorldIssues());

		Store.Reset();
		Store.Purchases.Add(Premium(PurchaseState.Purchased));
		StartOnMain();
		Assert.EndsWith("|[Play]", WorldIssues());
		Assert.DoesNotContain(Lock, WorldIssues());
	}
}
