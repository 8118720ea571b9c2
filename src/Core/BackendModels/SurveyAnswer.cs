/*
 * Holds one survey response with up to five optional integer answers, read from the JSON keys
 * answer1 to answer5.
 */
using Newtonsoft.Json;

namespace Core.BackendModels
{
    #region v2

    public class SurveyAnswer
    {
        public SurveyAnswer()
        {

        }

        /// <summary>
        /// Id has no JsonProperty, so Newtonsoft matches it by its own name.
        /// </summary>
        public int Id { get; set; }

        [JsonProperty("answer1")]
        public int? Answer1 { get; set; }

        [JsonProperty("answer2")]
        public int? Answer2 { get; set; }

        [JsonProperty("answer3")]
        public int? Answer3 { get; set; }

        [JsonProperty("answer4")]
        public int? Answer4 { get; set; }

        [JsonProperty("answer5")]
        public int? Answer5 { get; set; }
    }

    #endregion
}
