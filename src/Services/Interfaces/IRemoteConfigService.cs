/*
 * Declares remote configuration: initialise with a minimum-version flag, then async bool, string
 * or long lookups that take caller-supplied defaults.
 */
namespace Debate.Services.Interfaces
{
    public interface IRemoteConfigService
    {
        void Initialise(bool enforceMinVersion);

        Task<bool> GetValueAsync(string key, bool defaultValue);
        Task<string> GetValueAsync(string key, string defaultValue);
        Task<long> GetValueAsync(string key, long defaultValue);

    }
}
