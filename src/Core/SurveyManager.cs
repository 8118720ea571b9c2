/*
 * Runs one survey for the user: it restores saved survey state, tracks how many questions are
 * still unanswered, sends answers through SurveyService and counts down the survey's time limit on
 * a one-second timer. A survey ends through the Done event, raised either when the last question
 * is sent or when the countdown runs out. Done marks the survey finished, makes the manager
 * inactive and releases the timer. IsActive is settled in the constructor from saved state, the
 * elapsed countdown and an asynchronous close check, and Start and Send both refuse to work while
 * it is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Services;
using Core.ViewModels;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace Core
{
    public class SurveyManager
    {
        /// <summary>
        /// Seconds left below which CountdownCritical is raised.
        /// </summary>
        private const int CRITICALTIME = 30;  

        private bool _isRunning;
        private readonly SurveyModel _survey;
        private System.Threading.Timer _timer;
        private DateTime _startSurveyDate;
        /// <summary>
        /// Null until the asynchronous close check answers; IsClose waits on it.
        /// </summary>
        private bool? _isClose;
        private int _questionsLeft;
        private SurveyService _surveyService = new SurveyService(Net.NetworkConfig.Default.BackendUrl);
        /// <summary>
        /// Answers from the first successful GetAnswer call, reused for every later question so the
        /// server is asked once.
        /// </summary>
        private BackendModels.SurveyAnswer[] surveyAnswers;

        public bool IsActive {get;private set;}  = true;

        /// <summary>
        /// Main buit-in manager for survey
        /// </summary>
        public SurveyManager(SurveyModel survey)
        {
            this._survey = survey;
            // Restores saved state such as the answered count and the countdown start before the
            // counts below are read.
            SurveyModel.LoadSurvey(_survey);
            // Runs before any Done handler is added, so a survey with no questions left raises
            // nothing here.
            this.QuestionsLeft = _survey.Questions.Count - _survey.QuestionsAnswered;
            
            // get most rows from every question
            for(int i = 0; i < _survey.Questions.Count; i++)
            {
                // MaxRows ends as the largest number of possible answers in any question, for
                // example 5 for questions with 3, 5 and 2 answers; it stays 0 when there are no
                // questions.
                if (MaxRows < survey.Questions[i].PossibleAnswers.Count)
                    MaxRows = survey.Questions[i].PossibleAnswers.Count;
            }
                

            // Handlers run in the order added: first mark the survey done and the manager
            // inactive, then release the timer.
            Done += () => { _survey.IsDone = true;this.IsActive = false;};
            // Added once here, not at each Start; Done is read when the countdown ends, so
            // handlers added after Start run too.
            Done += () => _timer?.Dispose();
            // Running out of time ends the survey the same way sending the last answer does.
            CountdownEnd += () => Done?.Invoke();

            this.IsActive &= !_survey.IsDone;

            // Active only when the countdown has not started or has not yet passed its limit; for
            // example a 10 minute countdown started 11 minutes ago leaves the manager inactive
            // after a reload.
            this.IsActive &= !_survey.StartCountdown.HasValue ||
                             (DateTime.Now-_survey.StartCountdown.Value) <= _survey.Countdown;

            // The answer arrives later, so IsActive can still turn false after construction once
            // the server reports the survey closed.
            MainApp.Instance.EventAndSpeakersService.IsSurveyClose(_survey.Id, (result, error) =>
            {
                this._isClose = result;
                IsActive &= !result;
            });
        }
        public bool IsClose
        {
            get
            {
                // Blocks the calling thread, checking every 100 ms, until the close check from the
                // constructor has answered.
                while (!_isClose.HasValue)
                    System.Threading.Thread.Sleep(100);
                return _isClose.Value;
            }
        }

        public SurveyModel Survey
        {
            get
            {
                return _survey; 
            }
        }

        /// <summary>
        /// Getting the survey questions - shortcut
        /// </summary>
        public IList<QuestionModel> Questions
        {
            get{
                return this._survey.Questions;
            }
        }

        public int MaxRows
        {
            get;
            private set;
        }

        public bool IsCountdownCritical { get; private set; }

        public event Action<TimeSpan> Countdown;
        public event Action CountdownCritical;
        public event Action CountdownEnd;

        /// <summary>
        /// Starting the survey
        /// </summary>
        public void Start()
        {
            // An inactive survey raises Done unless it is closed and not yet done; reading IsClose
            // here can block until the close check answers.
            if (!IsActive)
            {
                if (!IsClose || _survey.IsDone)
                    Done?.Invoke();
                return;
            }
            if (_isRunning)
                return;
            // A zero countdown starts no timer, so such a survey only ends through its answers.
            if (_survey.Countdown.Ticks == 0)
                return;

            // A countdown that already started, for example before the app was closed, resumes
            // from its saved start; a new one stores its start on the survey so Save keeps it.
            if (_survey.StartCountdown.HasValue)
                _startSurveyDate = _survey.StartCountdown.Value;
            else
            {
                _startSurveyDate = DateTime.Now;
                _survey.StartCountdown = _startSurveyDate;
            }

            _isRunning = true;
            // Ticks at once and then every 1000 ms on a thread-pool thread; each event goes
            // through MainApp.MainThreadHandler so handlers run on the main thread.
            _timer = new System.Threading.Timer(state =>
            {
                var span = DateTime.Now - _startSurveyDate;

                //done
                if (this._survey.Countdown < span)
                { 
                    // Time is up: CountdownEnd leads to Done, and the timer is released so no
                    // further ticks run.
                    MainApp.MainThreadHandler(()=> CountdownEnd?.Invoke());
                    _timer?.Dispose();
                    _timer = null;
                    return;
                }
                // critical time in seconds
                var timeLeft = _survey.Countdown - span;
                // Raised at most once per manager, on the first tick with under 30 seconds left
                // while a handler is attached; for example with a 5 minute countdown it fires
                // about 4 minutes 31 seconds in.
                if (!IsCountdownCritical && timeLeft.TotalSeconds < CRITICALTIME && this.CountdownCritical != null)
                {
                    IsCountdownCritical = true;
                    MainApp.MainThreadHandler(CountdownCritical);
                }

                // every second coundown left!
                MainApp.MainThreadHandler(() => Countdown?.Invoke(timeLeft));
            },null,0,1000);
        }

        /// <summary>
        /// Stopping survey manually
        /// </summary>
        public void Stop()
        {
            // Only a running countdown is stopped; a later Start resumes it from the saved start
            // time.
            if (!_isRunning)
                return;
            _isRunning = false;
            _timer?.Dispose();
            _timer = null;
        }


        /// <summary>
        /// Saving survey to file
        /// So we can reaload it even after app close
        /// </summary>
        public void Save()
        {
            // The constructor reads this back through SurveyModel.LoadSurvey.
            SurveyModel.SaveSurvey(_survey);
        }


        /// <summary>
        /// How many question with this survey has
        /// </summary>
        public int Count
        {
            get
            {
                return _survey.Questions.Count;
            }
        }

        public int QuestionsLeft
        {
            get
            {
                return _questionsLeft;
            }
            private set
            {
                _questionsLeft = value;
                // Keeps the saved answered count in step, for example 10 questions with 7 left
                // gives 3 answered; reaching 0 raises Done.
                _survey.QuestionsAnswered = _survey.Questions.Count - _questionsLeft;
                if (_questionsLeft == 0)
                    this.Done?.Invoke();
            }
        }

        /// <summary>
        /// Survey Done
        /// Triggered after all questions are sent or 
        /// when countdown time is up
        /// gloabl depends on survey
        /// </summary>
        public event Action Done;


        /// <summary>
        /// Getting only one question
        /// </summary>
        public QuestionModel this[int index]
        {
            get
            {
                return _survey.Questions[index];
            }
        }

        /// <summary>
        /// Sending answer to server
        /// </summary>
        public void Send(QuestionModel question, ServiceCallback<bool> callback)
        {
            Send(new QuestionModel[] { question },callback);
        }

        /// <summary>
        /// Sending answers to server
        /// </summary>
        public void Send(QuestionModel[] questions, ServiceCallback<bool> callback)
        {
            // An inactive survey reports failure without contacting the server.
            if (!IsActive)
            {
                callback?.Invoke(false, null);
                return;
            }
            this._surveyService.SendAnswer(_survey, questions, (result, error) => {
                // if success
                if (result)
                {
                    // adding progress
                    foreach (var question in questions)
                    {
                        // Only after the server accepts the batch are the questions marked sent
                        // and counted; sending the last open question raises Done through
                        // QuestionsLeft.
                        question.IsSent = true;
                        this.QuestionsLeft--;
                    }
                }
                // calling callback
                callback?.Invoke(result, ConvertHelper.ServiceErrorConvert(error));
            });
        }

        public void GetAnswer(int questionId , ServiceCallback<PlotModel> callback)
        {
            ServiceCallback<BackendModels.SurveyAnswer[] > callback1 =
                (result, error) =>
                {
                    // A failed fetch is not cached, so the next call asks the server again.
                    if (error != null)
                    {
                        callback?.Invoke(null, error);
                        return;
                    }
                    if (result == null)
                    {
                        callback?.Invoke(null, null);
                        return;
                    }
                    // Kept so later calls skip the request; the list is not refreshed for the life
                    // of this manager.
                    surveyAnswers = result;

                
                    // SingleOrDefault gives null when no entry has this question id and throws
                    // when more than one does; question may be null, which CreatePlotModel does
                    // not read.
                    var answer = result.SingleOrDefault(item => item.Id == questionId);
                    var question = _survey.Questions.SingleOrDefault(Item => Item.Id == questionId);
                    // sth is worng !
                    if (answer == null)
                    {
                        callback?.Invoke(null, null);
                        return;
                    }
                    // yay!
                    callback?.Invoke(CreatePlotModel(answer, question), null);
                };
            // Cached answers are served synchronously, so the callback may run before GetAnswer
            // returns.
            if (surveyAnswers != null)
                callback1?.Invoke(this.surveyAnswers, null);
            else
                MainApp.Instance.EventAndSpeakersService.GetSurveyAnswers(_survey.Id,callback1);
        }

        private PlotModel CreatePlotModel(BackendModels.SurveyAnswer answer,QuestionModel question)
        {
            // Always true here, so every bar shows a share of all answers to the question.
            bool isPercent = true;

            var pm = new PlotModel();
            pm.DefaultFontSize = 10;
            pm.Padding = new OxyPlot.OxyThickness(10);


            double sum = (answer.Answer1 ?? 0) +
                         (answer.Answer2 ?? 0) +
                         (answer.Answer3 ?? 0) +
                         (answer.Answer4 ?? 0) +
                         (answer.Answer5 ?? 0);
            // Dividing by sum/100 turns counts into percentages, for example counts 1 and 3 give
            // sum 0.04 and bars of 25 and 75; with no answers at all the bars stay at 0.
            sum = Math.Max(sum, 1) / 100;
          
            // Bars and axis labels are added together from answer 5 down to 1, so each label stays
            // paired with its bar; a null answer gets neither.
            var items = new List<BarItem>();

            var axeVertical = new CategoryAxis { Position = AxisPosition.Left };

            
            if (answer.Answer5 != null)
            {
                items.Add(new BarItem { Value = isPercent ? answer.Answer5.Value/sum : answer.Answer5.Value});
                axeVertical.Labels.Add($"{Lang.Screens.TSurveys.Answer} 5");

            }
            if (answer.Answer4 != null)
            {
                items.Add(new BarItem { Value = isPercent ? answer.Answer4.Value / sum : answer.Answer4.Value});
                axeVertical.Labels.Add($"{Lang.Screens.TSurveys.Answer} 4");
            }
            if (answer.Answer3 != null)
            {
                items.Add(new BarItem { Value = isPercent ? answer.Answer3.Value / sum : answer.Answer3.Value});
                axeVertical.Labels.Add($"{Lang.Screens.TSurveys.Answer} 3");
            }
            if (answer.Answer2 != null)
            {
                items.Add(new BarItem { Value = isPercent ? answer.Answer2.Value / sum : answer.Answer2.Value });
                axeVertical.Labels.Add($"{Lang.Screens.TSurveys.Answer} 2");
            }
            if (answer.Answer1 != null)
            {
                items.Add(new BarItem { Value = isPercent ? answer.Answer1.Value / sum:answer.Answer1.Value });
                axeVertical.Labels.Add($"{Lang.Screens.TSurveys.Answer} 1");
            }

            // Each bar is labelled at its base with two decimals, for example 25 shown as 25.00%.
            var series = new BarSeries
            {
                ItemsSource = items,
                LabelPlacement = LabelPlacement.Base,
                LabelFormatString = isPercent?"{0:.00}%":"{0}"
            };
            pm.Series.Add(series);
            pm.Axes.Add(axeVertical);

            // Turns off zoom and pan on every axis so the chart stays fixed.
            foreach (var item in pm.Axes)
            {
                item.IsZoomEnabled = false;
                item.IsPanEnabled = false;
            }

            return pm;
        }

        private PlotModel CreatePlotModelPie(BackendModels.SurveyAnswer answer, QuestionModel question)
        {
            // Pie version of the results: one exploded slice per non-null answer, labelled with
            // that answer's text cut to 12 characters. PossibleAnswers is indexed by answer
            // number, so the question needs at least as many possible answers as its highest
            // non-null answer, for example 5 when Answer5 is set.
            var plot = new PlotModel();

            plot.Padding = new OxyPlot.OxyThickness(30);
            
            var series = new PieSeries()
            {
                StrokeThickness = 2.0,
                InsideLabelPosition = 0.5,
                AngleSpan = 360,
                StartAngle = 180,
                FontSize = 20
            };

            if (answer.Answer1 != null)
                series.Slices.Add(new PieSlice(Cut(question.PossibleAnswers[0]), answer.Answer1.Value) {IsExploded = true});

            if (answer.Answer2 != null)
                series.Slices.Add(new PieSlice(Cut(question.PossibleAnswers[1]), answer.Answer2.Value){IsExploded = true});

            if (answer.Answer3 != null)
                series.Slices.Add(new PieSlice(Cut(question.PossibleAnswers[2]), answer.Answer3.Value){IsExploded = true});

            if (answer.Answer4 != null)
                series.Slices.Add(new PieSlice(Cut(question.PossibleAnswers[3]), answer.Answer4.Value){IsExploded = true});

            if (answer.Answer5 != null)
                series.Slices.Add(new PieSlice(Cut(question.PossibleAnswers[4]), answer.Answer5.Value){IsExploded = true});

            plot.Series.Add(series);
            return plot;
        }
        /// <summary>
        /// Text longer than l characters keeps its first l and gets end appended; for example a 17
        /// character text becomes its first 12 characters plus "...", while text of 12 or fewer
        /// characters is returned as is.
        /// </summary>
        private string Cut(string str , int l = 12 , string end = "...")
        {
            if (str.Length <= l)
                return str;
            
             str = str.Substring(0, l);
            
            return str   + end;
        }
    }

}
