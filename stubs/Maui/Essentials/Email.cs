// Stand-in for Microsoft.Maui.ApplicationModel.Communication.Email: the message is handed to the host (the mail app).
namespace Microsoft.Maui.ApplicationModel.Communication;

public static class Email
{
	public static Task ComposeAsync(EmailMessage message)
	{
		Stubs.Phone.Hand("mail", message);
		return Task.CompletedTask;
	}
}

public class EmailMessage
{
	public string Subject { get; set; }

	public string Body { get; set; }

	public List<string> To { get; set; } = new();
}
