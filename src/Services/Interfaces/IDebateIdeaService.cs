/*
 * Declares one async operation that sends a DebateIdea and returns a bool.
 */
using Debate.Models;

namespace Debate.Services.Interfaces;

internal interface IDebateIdeaService
{
    Task<bool> SendIdea(DebateIdea item);
}
