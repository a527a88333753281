// Stand-in for the Resource ids that the Android build generates into the app (Resource.designer.cs).
namespace Debate;

public partial class Resource
{
	public partial class Xml
	{
		public const int remoteconfig = 0x7f140000;
	}
}
