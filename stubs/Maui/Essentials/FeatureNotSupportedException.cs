// Stand-in for Microsoft.Maui.ApplicationModel.FeatureNotSupportedException.
namespace Microsoft.Maui.ApplicationModel;

/// <summary>
/// Has only the parameterless constructor, unlike MAUI's, which also take a message.
/// </summary>
public class FeatureNotSupportedException : NotSupportedException
{
}
