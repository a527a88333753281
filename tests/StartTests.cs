/*
 * Checks that the main screen lists the packs from the shipped CSV with the right button labels
 * and a Help button, and that Help shows its four steps and Back returns.
 */
using Debate.Resources.Strings;

namespace Debate.Tests;

public class StartTests : AppTest
{
	[Fact]
	public void MainScreenListsThePacksOfTheShippedCsvWithTheirButtons()
	{
		var host = StartOnMain();
		var lines = host.Screen().Select(l => l.Text).ToList();

		foreach (var (name, button) in new[] { ("Classroom", GeneralText.Play), ("Everyday Life", GeneralText.PlayReview), ("World Issues", GeneralText.PlayPremium), ("Grown-up Topics", GeneralText.Play) })
			Assert.Equal($"[{button}]", lines[lines.IndexOf(name) + 2]);
		Assert.Contains("[Help]", lines);

		var main = host.Run(() => (ViewModels.MainViewModel)((Microsoft.Maui.Controls.Page)host.Top).BindingContext);
		// Reading the same pack twice gives the same instance, so the list is not rebuilt on each
		// read.
		Assert.Same(main.QuestionPacks[0], main.QuestionPacks[0]);
	}

	[Fact]
	public void HelpShowsItsFourStepsAndBackReturns()
	{
		var host = StartOnMain();

		host.Tap(GeneralText.Help);
		host.WaitFor(GeneralText.Help_NotesTitle);
		foreach (var step in new[] { GeneralText.Help_Step1, GeneralText.Help_Step2, GeneralText.Help_Step3, GeneralText.Help_Step4 })
			Assert.True(host.Shows(step));

		host.Back();
		host.WaitFor("Classroom");
	}
}
