/*
 * Writes CSV files beside the test binaries and reads them through the running app. The shipped
 * QuestionPacks.csv is put back in a finally block. Each question file gets a unique name and is
 * deleted afterwards.
 */
using Debate.Models;
using Debate.Services.Interfaces;

namespace Debate.Tests;

/// <summary>QuestionService's rules on the shipped CSV format, read through the app started on the host.</summary>
public class QuestionServiceTests : AppTest
{
	/// <summary>
	/// Column order of QuestionPacks.csv, with a newline so rows can follow directly.
	/// </summary>
	const string Header = "Name,Description,Icon,QuestionsFile,Premium,Review,Over18,WarningTitle,WarningMessage\n";

	static List<Question> Load(string file)
	{
		var pack = new QuestionPack { QuestionsFile = file };
		// The load is started without awaiting it. GetQuestionsAsync is then waited on for up to
		// five seconds, and Result blocks the calling thread.
		pack.LoadQuestionsAsync();
		return pack.GetQuestionsAsync().WaitAsync(TimeSpan.FromSeconds(5)).Result;
	}

	[Fact]
	public void PacksSkipBlankRowsAndDropThoseWithoutNameOrQuestionsFile()
	{
		var packs = Path.Combine(AppContext.BaseDirectory, "QuestionPacks.csv");
		var shipped = File.ReadAllText(packs);
		try
		{
			// Of the four rows, only "Kept" has both a name and a questions file. The row of bare
			// commas is blank.
			File.WriteAllText(packs, Header + "Kept,d,i.png,questions_classroom.csv,false,false,false,,\n,,,,,,,,\n"
				+ ",No name,i.png,questions_classroom.csv,false,false,false,,\nNo file,d,i.png,,false,false,false,,\n");
			Start().WaitFor("Kept");
			Assert.Equal(["Kept"], Debate.Service.Ioc.GetRequiredService<IQuestionService>().QuestionPacks.Select(p => p.Name));
			Assert.False(Host.Shows("No name") || Host.Shows("No file") || Host.Shows("Error"));
		}
		finally { File.WriteAllText(packs, shipped); }
	}

	[Fact]
	public void QuestionsWithoutShortFormAreDropped()
	{
		var file = Path.Combine(AppContext.BaseDirectory, $"questions-{Guid.NewGuid():N}.csv");
		// The rows are "One?" with a header (kept), an empty line and a row of commas (skipped), a
		// short form of a single space (dropped), and "Two?" with no header (kept).
		File.WriteAllText(file, "QuestionShortHeader,QuestionShort,QuestionLong,For,Against\nH,One?,Long one,F,A\n\n,,,,\n, ,Long only,F,A\n,Two?,Long two,F,A\n");
		try
		{
			StartOnMain();
			Assert.Equal(["One?", "Two?"], Load(Path.GetFileName(file)).Select(q => q.QuestionShort));
		}
		finally { File.Delete(file); }
	}

	[Fact]
	public void MissingQuestionsFileIsReportedAndGivesNoQuestions()
	{
		StartOnMain();
		// Runs on a worker thread because the load waits on an error alert that this thread must
		// answer.
		var questions = Task.Run(() => Load("no-such-questions.csv"));
		Host.WaitFor("Error");
		Assert.True(Host.Shows("no-such-questions.csv"));
		Host.Answer("OK");
		Assert.Empty(questions.Result);
	}
}
