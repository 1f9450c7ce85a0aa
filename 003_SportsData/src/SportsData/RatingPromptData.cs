using Newtonsoft.Json;
using UnityEngine;

using dortelor.tech;

namespace SportsData
{
    /// <summary>
    /// Data class for tuning the behavior of the Rating Prompt
    /// </summary>
    public class RatingPromptData
    {
        /// <summary>
        /// Hours since first app launch before the rating prompt is active.
        /// </summary>
        public int hoursUntilPrompt { get; set; }

        /// <summary>
        /// Hours before reprompting after the user selects "Maybe Later".
        /// </summary>
        public int hoursUntilReprompt { get; set; }

        /// <summary>
        /// Games played before the rating prompt is active.
        /// </summary>
        public int gamesUntilPrompt { get; set; }
    }

    /// <summary>
    /// Serialized data of Rating snapshot received from Transform
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class RatingPromptState : Document
    {
        //we map this to the enum that has the same name and value
        public enum Response
        {
            /// <summary>
            /// Values must keep matching the same-named enum they map to, so reordering changes
            /// what is stored.
            /// </summary>
            None = 0,
            WaitHours,
            WaitGames,
            Ignore,
            Rate,
        }

        /// <summary>
        /// Last user response to rating prompt
        /// </summary>
        [JsonProperty]
        public Response response { get; internal set; }
        
        /// <summary>
        /// Last time prompt was presented
        /// </summary>
        [JsonProperty]
        public long responseTime { get; internal set; }

        /// <summary>
        /// Total loses & wins during the last wait
        /// </summary>
        [JsonProperty]
        public int updateGamesPlayed { get; internal set; }

        /// <summary>
        /// Copies the three fields from a rating response, overwriting the previous state.
        /// </summary>
        internal void UpdateData(TransformApi.RatingResponseParams inParams)
        {
            response = inParams.response;
            responseTime = inParams.responseTime;
            updateGamesPlayed = inParams.gamesPlayed;
        }

    }
}
