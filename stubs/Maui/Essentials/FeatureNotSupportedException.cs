// Stand-in for Microsoft.Maui.ApplicationModel.FeatureNotSupportedException.
namespace Microsoft.Maui.ApplicationModel;

public class FeatureNotSupportedException : NotSupportedException
{
	public FeatureNotSupportedException()
	{
	}

	public FeatureNotSupportedException(string message)
		: base(message)
	{
	}

	public FeatureNotSupportedException(string message, Exception innerException)
		: base(message, innerException)
	{
	}
}
