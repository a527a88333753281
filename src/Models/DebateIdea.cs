/*
 * Plain data holder that pairs a suggested debate question with its language.
 */
using Microsoft.Maui.Controls.Internals;

namespace Debate.Models;

[Preserve(AllMembers = true)]
public class DebateIdea
{
    public string Language { get; set; }
    public string Question { get; set; }
}
