namespace Debate.Tests;

public class StartTests : AppTest
{
	[Fact]
	public void MainScreenListsThePacksOfTheShippedCsv()
	{
		var host = StartOnMain();

		foreach (var (name, button) in new[] { ("Classroom", "Play"), ("Everyday Life", "PlayReview"), ("World Issues", "PlayPremium"), ("Grown-up Topics", "Play") })
		{
			var line = host.Find(name);
			Assert.NotNull(line);
		}
		var screen = string.Join("\n", host.Screen());
		Assert.Contains("[Help]", screen);
	}
}
