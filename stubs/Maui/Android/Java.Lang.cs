// Stand-in for Java.Lang.Throwable: a .NET exception as Java sees it, keeping the message and the original exception.
namespace Java.Lang;

public class Throwable : System.Exception
{
	public Throwable(string message, System.Exception innerException)
		: base(message, innerException)
	{
	}

	public static Throwable FromException(System.Exception e)
	{
		return e as Throwable ?? new Throwable(e.Message, e);
	}
}
