/*
 * Builds survey view models from the cached app content and posts a user's answers back to the
 * backend. The module of AppConfig.Content whose type is "events" supplies the raw surveys and
 * speeches, which the private properties load once and keep until Reset clears them. Surveys walks
 * the current language's events and turns each speech survey and event survey into a SurveyModel
 * through Convert. SendAnswer maps each chosen answer back to its answerN key, posts the result as
 * JSON and reports success or failure through the callback.
 */
using Core.BackendModels;
using Core.Extensions;
using Core.Net;
using Core.Utils;
using Core.ViewModels;
using TalraFen.Api.WebService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using TalraFen.Api;

namespace Core
{
    public class SurveyService : BaseService
    {
        /// <summary>
        /// Appended to BaseUrl with no separator, so the base URL passed in must end with a slash.
        /// </summary>
        private const string SurveyAnswerEndpoint = "api/answer-survey";
        private readonly string BaseUrl;

        /// <summary>
        /// Lazy caches where null means not loaded yet. Reset sets all three back to null, so the
        /// next read goes to AppConfig.Content again and the SurveyModels are rebuilt.
        /// </summary>
        private IList<SurveyModel> _surveys;
        private IList<Survey> _backendSurveys;
        private IList<Speech> _backendSpeechs;
        /// <summary>
        /// Position among answer1 to answer5 to the answer key sent. Indexes above 4 throw
        /// KeyNotFoundException.
        /// </summary>
        Dictionary<int, string> AnswerMap = new Dictionary<int, string>()
        {
            { 0, "answer1" },
            { 1, "answer2" },
            { 2, "answer3" },
            { 3, "answer4" },
            { 4, "answer5" },
        };


        public SurveyService(String baseUrl)
        {
            BaseUrl = baseUrl;
        }

        public void Reset()
        {
            _surveys = null;
            _backendSurveys = null;
            _backendSpeechs = null;
        }

        /// <summary>
        /// An unknown id gives null, because Convert returns null for a null survey. Without an
        /// owner the model gets a fresh SurveyOwner whose EventId and SpeechId are -1, so
        /// SendAnswer sends neither.
        /// </summary>
        public SurveyModel GetSurveyById(int id, SurveyOwner owner = null)
        {
            var backendSurvey = BackendSurveys.FirstOrDefault(e => e.Id == id);
            return Convert(backendSurvey, owner);
        }

        private IList<Speech> BackendSpeechs
        {
            get
            {
                // A missing speeches list is cached as an empty list, so it is not looked up again
                // and every lookup by id simply finds nothing.
                if (_backendSpeechs == null)
                {
                    FieldsContent fieldsContent = AppConfig.Content.ClientModules.First(e => e.Type == "events").FieldsContent;
                    _backendSpeechs = fieldsContent.Speeches ?? new List<Speech>();
                }
                return _backendSpeechs;
            }
        }

        private IList<Survey> BackendSurveys
        {
            get
            {
                // Loaded the same way as BackendSpeechs, with a null Surveys list replaced by an
                // empty one.
                if (_backendSurveys == null)
                {
                    FieldsContent fieldsContent = AppConfig.Content.ClientModules.First(e => e.Type == "events").FieldsContent;
                    _backendSurveys = fieldsContent.Surveys ?? new List<Survey>();
                }
                return _backendSurveys;
            }
        }

        public IList<SurveyModel> Surveys
        {
            get
            {
                // Built once per Reset, from the Language that
                // FieldContentExtension.GetCurrentLanguage picks out of the events module.
                if (_surveys == null)
                {
                    _surveys = new List<SurveyModel>();
                    FieldsContent fieldsContent = AppConfig.Content.ClientModules.First(e => e.Type == "events").FieldsContent;
                    _surveys.AddRange(GetSurveyFromEvents(FieldContentExtension.GetCurrentLanguage(fieldsContent)));
                }
                // Returns a copy, so callers can add or remove entries without touching the cache;
                // the SurveyModel objects inside are shared.
                return _surveys.ToList();
            }
        }

        public void SendAnswer(SurveyModel survey, IList<QuestionModel> questions, BaseService.ServiceCallback<bool> callback)
        {
            SurveyInput surveyInput = new SurveyInput();
            surveyInput.User = AppConfig.UserId;
            surveyInput.Survey = survey.Id;
            // An id of -1, the SurveyOwner default, leaves Event or Speech null in the request.
            if (survey.SurveyOwner.EventId >= 0)
            {
                surveyInput.Event = survey.SurveyOwner.EventId;
            }
            if (survey.SurveyOwner.SpeechId >= 0)
            {
                surveyInput.Speech = survey.SurveyOwner.SpeechId;
            }
            surveyInput.Items = new List<Item>();
            foreach (QuestionModel q in questions)
            {
                surveyInput.Items.Add(new Item()
                {
                    Id = q.Id,
                    Answer = AnswerMap[AnswerPosition(survey.Id, q)]
                });
            }
            // With no questions the call reports success at once and sends no request.
            if (surveyInput.Items.Count == 0)
            {
                callback?.Invoke(true, null);
                return;
            }
            String json = surveyInput.ToJSON();

            HttpWebRequest request = CreateRequest(BaseUrl + SurveyAnswerEndpoint,
                new HttpConfig(MethodType.Post, ContentType.Json));
            // An error is reported as false together with the error; otherwise the success flag
            // parsed from the response is passed on with no error.
            RunRequest(request, (response, err) =>
            {
                if (err != null)
                {
                    callback?.Invoke(false, err);
                    return;
                }
                var output = response.GetObject<SurveyOutput>();
                callback?.Invoke(output.success, null);
            }, json);
        }

        /// <summary>
        /// Convert leaves empty answers out of PossibleAnswers, so the answer picked there is found
        /// again among answer1 to answer5: with answer2 empty, the second one shown is answer3. A
        /// question no longer in the content keeps its position.
        /// </summary>
        private int AnswerPosition(int surveyId, QuestionModel question)
        {
            // The ?. handles a survey id that is missing from the content, so either miss leaves
            // item null.
            var item = BackendSurveys.FirstOrDefault(e => e.Id == surveyId)?.Items.FirstOrDefault(e => e.Id == question.Id);
            if (item == null)
                return question.SelectedAnswer;
            var answers = new[] { item.Answer1, item.Answer2, item.Answer3, item.Answer4, item.Answer5 };
            // Example: answers "A", "B", "", "", "E" keep indices 0, 1 and 4, so a SelectedAnswer
            // of 2 becomes 4. ElementAt throws ArgumentOutOfRangeException when SelectedAnswer is
            // not below the count of non-empty answers.
            return Enumerable.Range(0, answers.Length).Where(i => !String.IsNullOrEmpty(answers[i])).ElementAt(question.SelectedAnswer);
        }

        /// <summary>
        /// Builds the survey attached to a speech, or returns null when the speech's Survey is null
        /// or matches no survey. EventId stays -1 here; GetSurveyFromEvents sets it to the event
        /// that lists the speech.
        /// </summary>
        private SurveyModel GetSurveyFromSpeech(Speech speach)
        {
            Survey backendSurvey = BackendSurveys.FirstOrDefault(e => e.Id == speach.Survey);
            if (backendSurvey == null)
            {
                return null;
            }
            SurveyOwner owner = new SurveyOwner();
            owner.SurveyRef = backendSurvey;
            owner.SpeechId = speach.Id;
            owner.Owner = Owner.Speech;
            owner.Title = backendSurvey.Title;
            owner.SubTitle = speach.Title;
            owner.Description = speach.Description;
            return Convert(backendSurvey, owner);

        }

        /// <summary>
        /// For each event it first adds one survey for each listed speech that has one, then the
        /// event's own survey when EventSurvey matches. Nothing is deduplicated: a survey
        /// referenced by two speeches or events appears twice, each copy with its own owner.
        /// </summary>
        private IList<SurveyModel> GetSurveyFromEvents(Language lang)
        {
            var surveyList = new List<SurveyModel>();
            FieldsContent fieldsContent = AppConfig.Content.ClientModules.First(e => e.Type == "events").FieldsContent;
            foreach (Event item in lang.Events)
            {
                // Ids with no matching speech, and speeches without a survey, are skipped without
                // any error.
                foreach (int speechId in item.Speeches)
                {
                    var backendSpeech = BackendSpeechs.FirstOrDefault(e => e.Id == speechId);
                    if (backendSpeech == null)
                    {
                        continue;
                    }
                    SurveyModel survey = GetSurveyFromSpeech(backendSpeech);
                    if(survey == null)
                    {
                        continue;
                    }
                    survey.SurveyOwner.EventId = item.Id;
                    surveyList.Add(survey);
                }

                Survey backendSurvey = BackendSurveys.FirstOrDefault(e => e.Id == item.EventSurvey);
                if (backendSurvey == null)
                {
                    continue;
                }
                SurveyOwner owner = new SurveyOwner();
                owner.SurveyRef = backendSurvey;
                owner.EventId = item.Id;
                owner.Owner = Owner.Event;
                owner.Title = backendSurvey.Title;
                owner.SubTitle = item.Title;
                owner.Description = item.Description;
                surveyList.Add(Convert(backendSurvey, owner));
            }
            return surveyList;
        }

        /// <summary>
        /// Static and free of the cached state, so it can convert any backend Survey; null gives
        /// null.
        /// </summary>
        public static SurveyModel Convert(Survey survey, SurveyOwner owner)
        {
            if (survey == null)
            {
                return null;
            }
            SurveyModel surveyModel = new SurveyModel();
            surveyModel.SurveyOwner = owner ?? new SurveyOwner();
            // AllowedTime counts minutes: 90 gives a countdown of 1 hour 30 minutes.
            surveyModel.Countdown = new TimeSpan(0, survey.AllowedTime, 0);
            surveyModel.Date = survey.Date.Date;
            surveyModel.Title = survey.Title;
            surveyModel.Description = survey.Description;
            surveyModel.Id = survey.Id;
            surveyModel.EndMessage = survey.EndMessage;
            var questions = new List<QuestionModel>();
            foreach (Core.BackendModels.Item item in survey.Items)
            {
                QuestionModel q = new QuestionModel();
                q.Id = item.Id;
                q.ItemOrder = item.ItemOrder;
                q.Statement = item.Question;
                // Null or empty answers are skipped, so PossibleAnswers holds between zero and
                // five entries.
                q.PossibleAnswers = new List<string>();
                if(!String.IsNullOrEmpty(item.Answer1))
                {
                    q.PossibleAnswers.Add(item.Answer1);
                }
                
                if(!String.IsNullOrEmpty(item.Answer2))
                {
                    q.PossibleAnswers.Add(item.Answer2);
                }

                if (!String.IsNullOrEmpty(item.Answer3))
                {
                    q.PossibleAnswers.Add(item.Answer3);
                }

                if (!String.IsNullOrEmpty(item.Answer4))
                {
                    q.PossibleAnswers.Add(item.Answer4);
                }

                if (!String.IsNullOrEmpty(item.Answer5))
                {
                    q.PossibleAnswers.Add(item.Answer5);
                }
                questions.Add(q);
            }
            // List.Sort is not stable, so questions that share an ItemOrder may come out in any
            // order.
            questions.Sort((x, y) =>
            {
                return x.ItemOrder.CompareTo(y.ItemOrder);
            });
            surveyModel.Questions = questions;
            return surveyModel;
        }

        /// <summary>
        /// Request body built by SendAnswer; Event and Speech are nullable so an owner without
        /// those ids leaves them null.
        /// </summary>
        private class SurveyInput
        {
            public SurveyInput()
            {
            }

            [Newtonsoft.Json.JsonProperty("user")]
            public int User { get; set; }

            [Newtonsoft.Json.JsonProperty("event")]
            public int? Event { get; set; }

            [Newtonsoft.Json.JsonProperty("survey")]
            public int Survey { get; set; }

            [Newtonsoft.Json.JsonProperty("speech")]
            public int? Speech { get; set; }

            [Newtonsoft.Json.JsonProperty("items")]
            public IList<Item> Items { get; set; }
        }

        /// <summary>
        /// Shadows Core.BackendModels.Item everywhere inside SurveyService, which is why Convert
        /// names the backend type in full. Answer holds a key such as "answer2", not the answer
        /// text.
        /// </summary>
        private class Item
        {
            public Item()
            {
            }

            [Newtonsoft.Json.JsonProperty("id")]
            public int Id { get; set; }

            [Newtonsoft.Json.JsonProperty("answer")]
            public String Answer { get; set; }
        }

        /// <summary>
        /// Reply shape with lower-case names and no JsonProperty attributes; SendAnswer reads only
        /// success.
        /// </summary>
        private class SurveyOutput
        {
            public SurveyOutput()
            {
            }

            public bool success { get; set; }
            public Object data { get; set; }
        }
    }
}
