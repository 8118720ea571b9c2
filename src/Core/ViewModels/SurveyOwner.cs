/*
 * Records what a survey belongs to and the texts shown with it. EventId and SpeechId default to
 * -1, which SendAnswer treats as not set.
 */
using Core.BackendModels;
using System;

namespace Core.ViewModels
{
    [Serializable]
    public class SurveyOwner
    {
        public SurveyOwner()
        {
        }

        public int EventId { get; set; } = -1;

        public int SpeechId { get; set; } = -1;

        public Owner Owner { get; set; }

        public String Title { get; set; }

        public String SubTitle { get; set; }

        public String Description { get; set; }

        public Survey SurveyRef { get; set; }
    }
}
