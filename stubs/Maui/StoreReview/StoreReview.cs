// Stand-in for Plugin.StoreReview: supported; the store's review page and listing are handed to the host.
namespace Plugin.StoreReview;

public static class CrossStoreReview
{
	private static readonly IStoreReview _current = new StoreReviewImplementation();

	public static bool IsSupported => true;

	public static IStoreReview Current => _current;
}

public interface IStoreReview
{
	void OpenStoreReviewPage(string appId);

	void OpenStoreListing(string appId);
}

public class StoreReviewImplementation : IStoreReview
{
	public void OpenStoreReviewPage(string appId) => Stubs.Phone.Hand("review", appId);

	public void OpenStoreListing(string appId) => Stubs.Phone.Hand("listing", appId);
}
