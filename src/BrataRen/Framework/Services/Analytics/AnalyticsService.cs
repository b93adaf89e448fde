using System.Collections.Generic;
using System.Linq;

namespace BrataRen.Framework.Services.Analytics
{
    public interface IAnalyticsService : IService
    {
        void TrackEvent(string i_eventName, Dictionary<string, string> i_parameters);
    }

    /// <summary>
    /// Sends analytics events. There is no analytics backend here: each event goes to the log.
    /// </summary>
    public class AnalyticsService : AbstractService, IAnalyticsService
    {
        public AnalyticsService() : base("Analytics")
        {
        }

        public void TrackEvent(string i_eventName, Dictionary<string, string> i_parameters)
        {
            string parameters = i_parameters == null ? string.Empty : string.Join(", ", i_parameters.Select(p => p.Key + "=" + p.Value));
            logWriter.Info("event " + i_eventName + " {" + parameters + "}");
        }
    }
}
