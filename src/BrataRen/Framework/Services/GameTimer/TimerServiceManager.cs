using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Services.Database;
using BrataRen.MergeDragons;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.GameTimer
{
    /// <summary>
    /// The game's countdown timers, kept in the store under "md__timermanager". Each frame a
    /// started timer's remaining time is worked out against the server-corrected clock and its
    /// listeners are told; at zero it expires.
    /// </summary>
    public class TimerServiceManager : AbstractService
    {
        private const string TIMERS_KEY = "md__timermanager";

        [ServiceDependency(typeof(IPersistencyService))]
        private readonly IPersistencyService persistencyService;

        private Dictionary<string, TimerData> timers = new Dictionary<string, TimerData>();
        private readonly List<TimerListener> listeners = new List<TimerListener>();

        public TimerServiceManager() : base(null)
        {
        }

        /// <summary>
        /// Seconds to add to the device clock to get the server's.
        /// </summary>
        public double RemoteLocalTimeDelta { get; set; }

        /// <summary>
        /// True until the saved timers are loaded: until then no timer can be trusted.
        /// </summary>
        public bool isDirty { get; private set; } = true;

        public override void Start()
        {
            string saved = persistencyService.GetString(TIMERS_KEY, string.Empty);
            if (!string.IsNullOrEmpty(saved))
            {
                timers = JsonConvert.DeserializeObject<List<TimerData>>(saved).ToDictionary(t => t.ID);
            }
            isDirty = false;
        }

        public DateTime UtcNow()
        {
            return DateTime.UtcNow.AddSeconds(RemoteLocalTimeDelta);
        }

        /// <summary>
        /// Adds (or replaces) the timer and starts it from its activation time.
        /// </summary>
        public void AddTimer(TimerData i_timer)
        {
            i_timer.Status = EnumTimerStatus.STARTED;
            timers[i_timer.ID] = i_timer;
            refresh(i_timer);
            save();
        }

        public TimerData GetTimer(string i_timerID)
        {
            TimerData timer;
            if (i_timerID == null || !timers.TryGetValue(i_timerID, out timer))
            {
                return null;
            }
            refresh(timer);
            return timer;
        }

        public List<string> GetTimerIDList()
        {
            return timers.Keys.ToList();
        }

        /// <summary>
        /// Stops a running timer; one that has expired stays expired.
        /// </summary>
        public void StopTimer(string i_timerID)
        {
            TimerData timer = GetTimer(i_timerID);
            if (timer != null && timer.Status == EnumTimerStatus.STARTED)
            {
                timer.Status = EnumTimerStatus.STOPPED;
                save();
            }
        }

        public void RemoveTimer(string i_timerID)
        {
            if (timers.Remove(i_timerID))
            {
                listeners.RemoveAll(l => l.TimerID == i_timerID);
                save();
            }
        }

        public void AddListener(string i_timerID, Action<string, double, double, EnumTimerStatus> i_callback)
        {
            listeners.Add(new TimerListener(i_timerID, i_callback));
        }

        public bool HasListener(string i_timerID)
        {
            return listeners.Any(l => l.TimerID == i_timerID);
        }

        /// <summary>
        /// Called once a frame by the loader.
        /// </summary>
        public void Update()
        {
            foreach (TimerData timer in timers.Values.ToArray())
            {
                if (timer.Status != EnumTimerStatus.STARTED)
                {
                    continue;
                }
                refresh(timer);
                foreach (TimerListener listener in listeners.Where(l => l.TimerID == timer.ID).ToArray())
                {
                    listener.Callback(timer.ID, timer.Duration, timer.RemainingTime, timer.Status);
                }
                if (timer.Status == EnumTimerStatus.EXPIRED)
                {
                    save();
                }
            }
        }

        private void refresh(TimerData i_timer)
        {
            if (i_timer.Status != EnumTimerStatus.STARTED)
            {
                return;
            }
            i_timer.RemainingTime = Math.Max(0.0, i_timer.Duration - (UtcNow() - i_timer.ActivationTime).TotalSeconds);
            if (i_timer.RemainingTime <= 0.0)
            {
                i_timer.Status = EnumTimerStatus.EXPIRED;
            }
        }

        private void save()
        {
            persistencyService.SetString(TIMERS_KEY, JsonConvert.SerializeObject(timers.Values.ToList()), true);
        }
    }
}
