/*
 * Describes one timed competition event built from a live event record. It turns the record's
 * start and end timestamps into UTC dates and parses the record's custom JSON into event data. The
 * time queries measure against the current UTC time shifted by the timer service's remote-local
 * delta. The state query combines them to tell whether the event is counting down, live or
 * finished.
 */
using System;
using BrataRen.MergeDragons.BrataRen.Framework.Services.Economy;
using BrataRen.Framework.Services.GameBackend.LiveEvent;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Game.EventsKind2 {
    public class GGCompetitionDefinition {

        public enum CompetitionState {
        
            Countdown,
            Live,
            Finished

        }

        private DateTime dateStart;
        private DateTime dateEnd;
        private string competitionName;
        private string rewards;

        public string levelId;
        
        private LiveEventRO liveEventRO;
        private GGEventCustomData2 eventData;
        
        /// <summary>
        /// Number of spinner slots; the utility class builds arrays of this length and numbers the
        /// slots 1 to 10.
        /// </summary>
        public const int NUMBER_OF_SPINNER_ITEMS = 10;

        public GGCompetitionDefinition(LiveEventRO liveEventRo) {
        
            // Timestamps are Unix seconds: 0 gives midnight on 1 January 1970 UTC, and 3600 gives
            // one hour later.
            dateStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(liveEventRo.StartDateTimestamp);
            dateEnd = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(liveEventRo.EndDateTimestamp);

            // JsonUtility fills only fields whose names match the JSON keys, so the snake_case
            // field names of the data class must match the payload.
            eventData = UnityEngine.JsonUtility.FromJson<GGEventCustomData2>(liveEventRo.CustomData);
            
            // The level name serves as both the level ID and the competition name.
            levelId = eventData.level_name;
            competitionName = eventData.level_name;
            
            liveEventRO = liveEventRo;
        }

        public GGEventCustomData2 GetEventData() {
            return eventData;
        }

        public string GetEventName() {
            return competitionName;
        }
    
        public DateTime GetEventEndTime() {
            return dateEnd;
        }

        public long GetEventEndTimeEpoch() {
            return liveEventRO.EndDateTimestamp;
        }

        public GGCompetitionProgress GetCompetitionProgress(int eventCurrency) {
        
            return null;
        }

        public TimeSpan GetTimeUntilEventStarts() {

            DateTime currentTime = DateTime.UtcNow;
            // Shifting by the delta, in seconds, aligns local time with the remote clock before
            // the difference is taken.
            currentTime = currentTime.AddSeconds(GGServices.GetTimerService().RemoteLocalTimeDelta);

            return dateStart - currentTime;
        }

        public TimeSpan GetTimeUntilEventEnds() {

            DateTime currentTime = DateTime.UtcNow;
            currentTime = currentTime.AddSeconds (GGServices.GetTimerService().RemoteLocalTimeDelta);

            return dateEnd - currentTime;
        }

        /// <summary>
        /// Checked in order. With the start 5 minutes away the result is Countdown; once the start
        /// has passed and the end is still ahead it is Live. At exactly the start time the first
        /// difference is zero, not positive, so the event already counts as Live; anything else is
        /// Finished.
        /// </summary>
        public CompetitionState GetCompetitionState() {

            if (GetTimeUntilEventStarts() > TimeSpan.Zero) {
                return CompetitionState.Countdown;
            }
        
            if (GetTimeUntilEventEnds() > TimeSpan.Zero) {
                return CompetitionState.Live;
            }

            return CompetitionState.Finished;	
        }
    }
}
