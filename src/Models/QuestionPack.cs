/*
 * A question pack described by one CSV row, which also loads its own questions in the background.
 * LoadQuestionsAsync starts the load through the registered IQuestionService, and
 * GetQuestionsAsync waits for that load before returning the list.
 */
using CsvHelper.Configuration.Attributes;
using Debate.Services.Interfaces;
using Microsoft.Maui.Controls.Internals;

namespace Debate.Models;

[Preserve(AllMembers = true)]
public class QuestionPack
{
    [Name("Name"), Index(0)]
    public string Name { get; set; }

    [Name("Description"), Index(1)]
    public string Description { get; set; }

    [Name("Icon"), Index(2)]
    public string Icon { get; set; }

    /// <summary>
    /// An Optional column may be missing from a row without failing the read.
    /// </summary>
    [Name("QuestionsFile"), Index(3), Optional]
    public string QuestionsFile { get; set; }

    [Name("Premium"), Index(4), Optional]
    public bool Premium { get; set; }

    [Name("Review"), Index(5), Optional]
    public bool Review { get; set; }

    [Name("Over18"), Index(6), Optional]
    public bool Over18 { get; set; }

    [Name("WarningTitle"), Index(7), Optional]
    public string WarningTitle { get; set; }

    [Name("WarningMessage"), Index(8), Optional]
    public string WarningMessage { get; set; }

    [Ignore]
    public bool HasWarning => !string.IsNullOrEmpty(WarningMessage);

    private Task _questionsTask;
    private List<Question> _questions;

    public void LoadQuestionsAsync()
    {
        _questionsTask = Task.Run(async () =>
        {
            await Task.Yield();

            _questions = await Ioc.GetService<IQuestionService>().LoadQuestionsAsync(this);
        });
    }

    public async Task<List<Question>> GetQuestionsAsync()
    {
        // LoadQuestionsAsync must run first, because until then the task field is null and
        // awaiting it throws. Any failure in the load surfaces at this await.
        await _questionsTask;

        return _questions;
    }
}
