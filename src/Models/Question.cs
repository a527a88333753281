/*
 * One debate question read from a CSV row. CsvHelper matches each property by header name and
 * column index, covering the header, the short and long wording, and the for and against texts.
 */
using Microsoft.Maui.Controls.Internals;
using CsvHelper.Configuration.Attributes;

namespace Debate.Models;

[Preserve(AllMembers = true)]
public class Question
{
    [Name("QuestionShortHeader"), Index(0)]
    public string QuestionShortHeader { get; set; }

    [Name("QuestionShort"), Index(1)]
    public string QuestionShort { get; set; }

    [Name("QuestionLong"), Index(2)]
    public string QuestionLong { get; set; }

    [Name("For"), Index(3)]
    public string For { get; set; }

    [Name("Against"), Index(4)]
    public string Against { get; set; }
}
