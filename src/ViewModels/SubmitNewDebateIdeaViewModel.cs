/*
 * Checks that a language and a question are filled in, sends them as a debate idea, and leaves the
 * page only after a successful send. A failure keeps the page open with the text intact.
 */
using Debate.Services.Interfaces;
using System.Globalization;

namespace Debate.ViewModels;

public class SubmitNewDebateIdeaViewModel
{
    public string Question { get; set; }
    public Command Command_Submit
    {
        get => new Command(async () =>
        {
            if (string.IsNullOrWhiteSpace(Language) || string.IsNullOrWhiteSpace(Question))
            {
                await Ioc.GetService<IViewService>().DisplayAlertAsync("Submit Idea", "Please fill in all the fields", "OK");
                return;
            }

            // SendIdea reports success as a bool; false takes the retry-later branch.
            if (await Ioc.GetService<IDebateIdeaService>().SendIdea(new Models.DebateIdea() { Language = Language, Question = Question }))
            {
                // The class has no change notification, so clearing the question here does not
                // update a bound field.
                Question = "";
                await Ioc.GetService<IViewService>().DisplayAlertAsync("Thank You", "Successfully sent, we may include it in the next version :)", "OK");
            }

            else
            {
                await Ioc.GetService<IViewService>().DisplayAlertAsync("Submit Idea", "We couldnt send it at this time, please try again later :/", "OK");
                return;
            }

            await Ioc.GetService<IViewService>().PopAsync();
        });
    }

    /// <summary>
    /// Defaults to the current culture's two-letter code, for example "en" for an English culture.
    /// </summary>
    public string Language { get; set; } = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
}
