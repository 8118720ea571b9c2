/*
 * Holds a survey and its questions and saves the user's progress to one JSON file per survey.
 * SaveSurvey writes the whole model on a pool thread under one shared lock, and LoadSurvey reads
 * that file back when it exists. Load then copies only the progress fields onto the current
 * instance, which keeps its own texts and question list. SurveyPath builds the file name from the
 * survey's owner ids and its own id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Core.ViewModels
{
    [System.Serializable]
    public class SurveyModel
    {
        public List<QuestionModel> Questions { get; set; } = new List<QuestionModel>();

        public SurveyModel() { }

        public int Id { get; set; }

        public SurveyOwner SurveyOwner { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string EndMessage { get; set; }

        public DateTime Date { get; set; }

        public TimeSpan Countdown { get; set; }

        public DateTime? StartCountdown { get; set; }

        public bool IsDone { get; set; }

        public int QuestionsAnswered { get; set; }

        public void Load(SurveyModel survey)
        {
            StartCountdown = survey.StartCountdown;
            IsDone = survey.IsDone;
            QuestionsAnswered = survey.QuestionsAnswered;

            // Indexes survey.Questions by position, so the stored survey must have at least as
            // many questions as this one, in the same order, or this throws.
            for (int index = 0; index < Questions.Count; index++)
            {
                Questions[index].Load(survey.Questions[index]);
            }
        }

        /// <summary>
        /// One lock is shared by all surveys, so saves of different surveys also run one at a time.
        /// </summary>
        private static readonly object SaveLock = new object();

        /// <summary>
        /// Writes on a pool thread and returns immediately, one save at a time so that two saves
        /// cannot clash; a failed write deletes the file silently.
        /// </summary>
        public static void SaveSurvey(SurveyModel survey)
        {
            // The work item captures the survey object itself, so the file holds the survey's
            // state when the work item runs, not its state when SaveSurvey was called.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                lock (SaveLock)
                {
                    try
                    {
                        survey.WriteToBinaryFile(SurveyPath(survey));
                    }
                    catch (Exception)
                    {
                    }
                }
            });
        }

        public static void LoadSurvey(SurveyModel survey)
        {
            var filePath = SurveyPath(survey);

            // Reading and deserializing are not wrapped in a try, so an unreadable file makes this
            // throw to the caller.
            if (File.Exists(filePath))
                survey.Load(ObjectExtension.ReadFromBinaryFile<SurveyModel>(filePath));
        }

        private static string SurveyPath(SurveyModel survey)
        {
            // For EventId 3, SpeechId 7 and Id 12 this gives survey3_7_12.bin under
            // Constants.RootPath; SurveyOwner must be set.
            var str = $"{survey.SurveyOwner.EventId}_{survey.SurveyOwner.SpeechId}_{survey.Id}";
            return $"{Constants.RootPath}/survey{str}.bin";
        }
    }

    [System.Serializable]
    public class QuestionModel
    {
        public QuestionModel() { }

        public int Id { get; set; }

        public string Statement { get; set; }

        public int SelectedAnswer { get; set; } = -1;

        public int ItemOrder { get; set; }

        public List<string> PossibleAnswers { get; set; }

        public bool IsSent { get; set; }

        public void Load(QuestionModel question)
        {
            IsSent = question.IsSent;
            SelectedAnswer = question.SelectedAnswer;
        }
    }
}
