/*
 * Passes error and info log calls unchanged to an injected IAppLog, so the sink can be changed by
 * passing another implementation. AppCenterLog is one implementation, and both of its methods do
 * nothing.
 */
namespace AlleRix.Helpers
{
    public class LogManager
    {
        // error reporting
        private IAppLog _IAppLog;

        public LogManager(IAppLog iAppLog)
        {
            // There is no null check here, so a null sink makes both log methods throw
            // NullReferenceException.
            _IAppLog = iAppLog;
        }


        public void LogError(Exception ex, string methodName, string ExtraMessage = null)
        {
            _IAppLog.LogError(ex, methodName, ExtraMessage);
        }

        public void LogInfo(string logName, string methodName, string ExtraMessage = null)
        {
            _IAppLog.LogInfo(logName, methodName, ExtraMessage);
        }
    }

    public class AppCenterLog : IAppLog
    {
        public void LogError(Exception ex, string methodName, string ExtraMessage = null)
        {
        }

        public void LogInfo(string logName, string methodName, string ExtraMessage = null)
        {
        }
    }
}
