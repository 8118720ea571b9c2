/*
 * Lists surveys with a text search and a date filter, and opens the tapped survey. While an
 * adapter exists, both filters go straight to SurveysAdapter.Update. The last picked date is also
 * kept in _date and the text stays in the search box, so OnCallBack reapplies both to each newly
 * loaded adapter. Loading runs on resume only while the list view has no adapter, and
 * OnLeaveActivity clears both references to force a reload.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

using Core;
using Core.Helper;
using Core.Lang;
using Core.Lang.Screens;
using Core.Net;
using Core.ViewModels;

using Java.Lang;

namespace Droid {
    [Activity(Label = "SurveyActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SurveysActivity : BaseActivity {
        private ListView _listView;
        private SurveysAdapter _adapter;
        /// <summary>
        /// Last date picked in the filter; null until one is picked, and reapplied after each load.
        /// </summary>
        private DateTime? _date;

        protected override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            ColorSelectedItem (MenuEnum.Survey);

            this.LayoutInflater.Inflate(Resource.Layout.SurveysLayout, mainContent, true);

            TextView tvTitle = FindViewById<TextView>(Resource.Id.TitleText);

            EditText editSearch = FindViewById<EditText>(Resource.Id.editSearch);
            ImageView imgFilter = FindViewById<ImageView>(Resource.Id.imgFilter);

            RelativeLayout rlSearch = FindViewById<RelativeLayout>(Resource.Id.rlSearch);

            _listView = FindViewById<ListView>(Resource.Id.listView);

            tvTitle.Text = TSurveys.Title;
            editSearch.Hint = TSurveys.Search;

            tvTitle.Typeface = Font.HelveticaBdCn;
            editSearch.Typeface = Font.HelveticaCn;

            // Edits made before the backend answers wait for it: OnCallBack applies the search
            // text then.
            editSearch.TextChanged += (object sender, TextChangedEventArgs e) => {
                if (_adapter != null)
                    _adapter.Update(editSearch.Text);
            };

            // Initial date offered by the picker, starting at now and then following the last
            // pick; it is not stored in _date until the user picks.
            DateTime? selectedDate = DateTime.Now;
            var dropDown = new DropDownDatePieckerView(this);
            imgFilter.OnTouch(() => {
                dropDown.Show(rlSearch, selectedDate, date => {
                    // Same rule as the text filter: a date picked before loading finishes is
                    // applied by OnCallBack.
                    if (_adapter != null)
                        _adapter.Update(date);
                    selectedDate = date;
                    _date = date;
                }, true);
            });

            _listView.ItemClick += OnItemClick;
        }

        protected override void OnLeaveActivity() {
            System.Console.Out.WriteLine("#####:surveys:#####");

            _adapter = null;
            _listView.Adapter = null;
        }

        protected override void OnNewIntent(Intent intent) {
            base.OnNewIntent(intent);
            this.Intent = intent;
        }

        protected override void OnResume() {
            base.OnResume();

            // An adapter that is still set means the list is loaded; OnLeaveActivity clears it to
            // force a reload.
            if (_listView.Adapter != null) return;

            LoadContent();
        }

        void LoadContent() {
            LoadingView.ShowLoadingView(this);
            MainApp.Instance.EventAndSpeakersService.GetSurveys(OnCallBack);
        }

        private void OnCallBack(SurveyModel[] surveyList, NetError error) {
            LoadingView.HideLoadingView(this);

            if (this.HasNetError(error))
                return;

            if (surveyList == null)
                return;

            // The array is wrapped in a new list for the adapter.
            _adapter = new SurveysAdapter(new List<SurveyModel>(surveyList), this);
            // A reload keeps the filters still chosen on the screen.
            _adapter.Update(FindViewById<EditText>(Resource.Id.editSearch).Text);
            _adapter.Update(_date);
            _listView.Adapter = _adapter;
        }

        private void OnItemClick(object sender, AdapterView.ItemClickEventArgs e) {
            // The item is looked up through the adapter rather than the loaded array, since list
            // view positions refer to the adapter's rows. It reaches SurveyActivity through
            // StorageHelper under the key "SurveyActivity".
            StorageHelper.Add<SurveyModel>("SurveyActivity", _adapter[e.Position]);
            this.StartActivity(typeof (SurveyActivity));
        }
    }
}
