/*
 * Declares premium in-app purchasing: async initialise, purchase and restore, plus availability,
 * premium and price properties with change events for premium and price.
 */
namespace Debate.Services.Interfaces
{
    public interface IPurchaseService
    {
        event EventHandler HasPremiumChanged;
        event EventHandler PremiumPriceChanged;

        bool HasPurchasesAvailable { get; }
        bool HasPremium { get; }
        string PremiumPrice { get; }

        Task InitialiseAsync();
        Task Purchase_PremiumAsync();
        Task PurchaseRestoreAsync();

    }
}
