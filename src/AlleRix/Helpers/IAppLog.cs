/*
 * Defines error and info logging, with an optional extra message on each call.
 */
namespace AlleRix.Helpers
{
    public interface IAppLog
    {
        void LogError(Exception ex, string methodName, string ExtraMessage = null);
        void LogInfo(string logName, string methodName, string ExtraMessage = null);
    }
}
