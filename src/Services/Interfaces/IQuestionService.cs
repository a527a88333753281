/*
 * Declares loading of the question-pack list, which has a change event, and of one pack's
 * questions.
 */
using Debate.Models;

namespace Debate.Services.Interfaces;

public interface IQuestionService
{
    List<QuestionPack> QuestionPacks { get; }

    event EventHandler QuestionPacksChanged;

    Task LoadQuestionPacksAsync();
    Task<List<Question>> LoadQuestionsAsync(QuestionPack pack);
}
