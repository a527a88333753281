using Debate.Models;
using Debate.Services.Interfaces;
using System.Globalization;
using CsvHelper;
using CsvHelper.Configuration;
using System.Linq;
using System.Threading.Tasks;

namespace Debate.Services
{
    /// <summary>
    /// Loads the packaged question packs and their questions from CSV. On any failure it tracks the
    /// error, shows an alert and returns empty instead of throwing.
    /// </summary>
    public class QuestionService : IQuestionService
    {
        public event EventHandler QuestionPacksChanged;

        public List<QuestionPack> QuestionPacks { get; set; } = new List<QuestionPack>();

        public async Task<List<Question>> LoadQuestionsAsync(QuestionPack pack)
        {
            try
            {
                // QuestionsFile is opened as a file inside the app package, not from the device's
                // storage.
                using var streamQuestions = await FileSystem.OpenAppPackageFileAsync(pack.QuestionsFile);
                using var readerQuestions = new StreamReader(streamQuestions);
                var config = new CsvConfiguration(CultureInfo.InvariantCulture)
                {
                    IgnoreBlankLines = true,
                    ShouldSkipRecord = record =>
                    {
                        // Skips a row whose fields are all blank or whitespace. IgnoreBlankLines
                        // only drops lines with no content at all, so a row like ",," would
                        // otherwise become an empty record.
                        var row = record.Row;
                        return row.Parser.Record.All(string.IsNullOrWhiteSpace);
                    }
                };
                using var csvQuestions = new CsvReader(readerQuestions, config);
                // https://joshclose.github.io/CsvHelper/examples/configuration/mapping-by-attributes/
                List<Question> questions = await csvQuestions.GetRecordsAsync<Question>().ToListAsync();
                // Rows without a short form are dropped after mapping, so every question returned
                // has QuestionShort.
                questions.RemoveAll(m => string.IsNullOrWhiteSpace(m.QuestionShort));
                return questions;
            }
            catch (Exception ex)
            {
                Ioc.GetService<IAnalyticsService>().TrackError(ex);
                await Ioc.GetService<IViewService>().DisplayAlertAsync("Error", ex.Message, "OK");
                // Callers get an empty list on failure, never null.
                return new List<Question>();
            }
        }

        public async Task LoadQuestionPacksAsync()
        {
            try
            {
                using var streamQuestions = await FileSystem.OpenAppPackageFileAsync("QuestionPacks.csv");
                using var readerQuestions = new StreamReader(streamQuestions);
                var config = new CsvConfiguration(CultureInfo.InvariantCulture)
                {
                    IgnoreBlankLines = true,
                    ShouldSkipRecord = record =>
                    {
                        var row = record.Row;
                        return row.Parser.Record.All(string.IsNullOrWhiteSpace);
                    }
                };
                using var csvQuestions = new CsvReader(readerQuestions, config);
                // https://joshclose.github.io/CsvHelper/examples/configuration/mapping-by-attributes/
                QuestionPacks = csvQuestions.GetRecords<QuestionPack>().ToList();
                // A pack needs both a name and a questions file. Incomplete rows are dropped
                // before listeners are told.
                QuestionPacks.RemoveAll(m => string.IsNullOrWhiteSpace(m.Name) || string.IsNullOrWhiteSpace(m.QuestionsFile));
                // Raised with null event args, after the list is replaced and filtered.
                QuestionPacksChanged?.Invoke(this, null);
                // We will potentially haul some questions in here, will be lost on nav properties...
                QuestionPacks.ForEach(m => m.LoadQuestionsAsync());
            }
            catch (Exception ex)
            {
                Ioc.GetService<IAnalyticsService>().TrackError(ex);
                await Ioc.GetService<IViewService>().DisplayAlertAsync("Error", ex.Message, "OK");
            }
        }
    }
}
