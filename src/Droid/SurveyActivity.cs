/*
 * Runs one survey screen. The activity takes a SurveyModel from storage, wraps it in a
 * SurveyManager and shows a countdown. A pool-thread read decides whether the survey is closed,
 * and if it is, a result button charts the answers to the current question. QuestionSliderManager
 * fills a ViewPager with one fragment per question, draws bullets marking the current page and
 * reports each page's title height through updateH. When the manager raises Done, the adapter adds
 * one closing-message page and jumps to it. Each question page sends its chosen answer through
 * SurveyManager.Send, and it locks once sent, when the survey is inactive or when CountdownEnd
 * fires.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Media;
using Android.Graphics;
using Android.Views.Animations;
using Core;
using Core.ViewModels;
using Core.Services;
using Core.Net;

using Animation = Android.Views.Animations.Animation;
using OxyPlot;

namespace Droid
{
	/// <summary>
	/// Survey activity.
	/// </summary>
	[Activity (Label = "SurveyActivity", ScreenOrientation = ScreenOrientation.Portrait)]			
	public class SurveyActivity : BaseActivity
	{
		/// <summary>
		/// OnCreate pops the SurveyModel stored under this key and reads its Title at once, so one
		/// must be stored before the activity starts.
		/// </summary>
		public const string STORAGEKEY = "SurveyActivity";

		private SurveyModel item;

		private SurveyManager surveyManager;

		private ViewPager viewPager;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			this.LayoutInflater.Inflate (Resource.Layout.SurveyLayout, mainContent, true);

			// Popped, since StorageHelper.Add keeps an old value under the same key.
			item = (SurveyModel)Core.Helper.StorageHelper.Pop (STORAGEKEY);
			// Restores the progress saved by OnPause.
			surveyManager = new SurveyManager (item);

			var txtTitle = FindViewById<TextView> (Resource.Id.TitleText);
			var txtCountdown = FindViewById<TextView> (Resource.Id.txtCountdown);
			var btnResult = FindViewById<Button> (Resource.Id.btnResult);
			viewPager = FindViewById<ViewPager> (Resource.Id.viewPager);

			txtTitle.Text = item.Title;
			btnResult.Text = Core.Lang.Screens.TSurveys.Result;
			txtTitle.Typeface = Font.HelveticaBdCn;
			txtCountdown.Typeface = Font.HelveticaCn;
			btnResult.Typeface = Font.HelveticaBdCn;

			// The remaining time is shown as minutes and seconds, so 90 seconds shows as 01:30.
			// The label is made visible on each tick and hidden on Done.
			surveyManager.Countdown += (left) => {
				txtCountdown.Visibility = ViewStates.Visible;
				txtCountdown.Text = left.ToString (@"mm\:ss");
			};
			surveyManager.Done += () => txtCountdown.Visibility = ViewStates.Gone;
			btnResult.Click += (sender, e) => ShowResult ();

			// IsClose waits for the server's answer, which arrives on the main thread, so it is read
			// on a pool thread; the pages are built once it is known, with the survey's IsActive.
			this.ShowLoadingView ();
			System.Threading.ThreadPool.QueueUserWorkItem ((object state) => {
				var isClose = surveyManager.IsClose;
				RunOnUiThread (() => {
					this.HideLoadingView ();
					// Start runs only after the slider is built, so the Done handlers that the
					// adapter and the bullets attach are already in place.
					new QuestionSliderManager (SupportFragmentManager, this, surveyManager, viewPager, FindViewById<LinearLayout> (Resource.Id.lyPageCount));
					if (isClose)
						btnResult.Visibility = ViewStates.Visible;
					surveyManager.Start ();
				});
			});
		}

		/// <summary>
		/// The results of the question shown, from a closed survey.
		/// </summary>
		private void ShowResult ()
		{
			// The closing page has no question.
			if (viewPager.CurrentItem >= surveyManager.Count)
				return;

			var question = surveyManager [viewPager.CurrentItem];
			// The callback brings either a chart model or a network error. A null model with no
			// error shows the NoResult toast, and otherwise the chart opens in a dialog titled
			// with the question's statement.
			surveyManager.GetAnswer (question.Id, (PlotModel model, NetError error) => {
				if (this.HasNetError (error))
					return;
				if (model == null)
					Toast.MakeText (this, Core.Lang.Screens.TSurveys.NoResult, ToastLength.Short).Show ();
				else
					ChartDialog.NewInstance (this, model, Core.Lang.Screens.TGeneral.Close, title: question.Statement).Show ();
			});
		}

		protected override void OnPause ()
		{
			base.OnPause ();

			// Saving in OnPause, which runs whenever the activity leaves the foreground, keeps
			// progress even if OnDestroy is never reached.
			surveyManager.Save ();
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();

			surveyManager.Stop ();
		}
	}

	/// <summary>
	/// Question slider manager.
	/// </summary>
	public class QuestionSliderManager {
		/// <summary>
		/// Builds the adapter and passes page heights on to the caller. When a pageCount layout is
		/// given, it fills that layout with one bullet per question, each followed by a spacer.
		/// Both pageCount and updateH are optional.
		/// </summary>
		public QuestionSliderManager(Android.Support.V4.App.FragmentManager fm, Activity context, SurveyManager surveyManager, ViewPager viewPager, LinearLayout pageCount = null, Action<int, int> updateH = null) {

			_updateH = updateH;
			adapter = new QuestionSliderAdapter(fm, context, surveyManager, surveyManager.IsActive, viewPager);
			// Fragments report their page's title height here. The height is always cached in
			// posH, but it is forwarded to the caller only for the page now on screen. Example:
			// page 2 reports 120 while page 0 is shown, so nothing is forwarded until the user
			// swipes to page 2, when PageSelected sends 120.
			adapter.updateH = (page, h) => {
				if (page == viewPager.CurrentItem && _updateH != null)
					_updateH(page, h);
				if (!adapter.posH.ContainsKey(page))
					adapter.posH.Add(page, h);
				else adapter.posH[page] = h;
			};

			viewPager.Adapter = adapter;

			_filterColor = new Color (ContextCompat.GetColor (Application.Context, Resource.Color.bw_light_blue));
			var listBullets = new List<ImageView> ();

			// Bullets are size by size pixels, and spacers are a third as wide, so 30 px bullets
			// get 10 px gaps.
			var size = context.Resources.GetDimensionPixelSize (Resource.Dimension.bullets_size);
			var paramsImg = new ViewGroup.LayoutParams (size, size);
			var paramsV = new ViewGroup.LayoutParams (size / 3, size);
			if (surveyManager.Count >= 1) {
                if (pageCount != null)
				{
					for (int i = 0; i < surveyManager.Count; i++) {
						var img = new ImageView (context);
						img.LayoutParameters = paramsImg;
						img.SetImageResource (Resource.Drawable.bullet);
						img.Tag = i;
						pageCount.AddView (img);
						listBullets.Add (img);

						if (i < surveyManager.Count) {
							var v = new View (context);
							v.LayoutParameters = paramsV;
							pageCount.AddView (v);
						}

						// Each bullet handles PositionChanged and tints itself only when its Tag
						// equals the new page, clearing its tint otherwise.
						this.PositionChanged += (pos) => {
							if ((int)img.Tag == pos)
								img.SetColorFilter (_filterColor);
							else
								img.ClearColorFilter ();

						};

					}

					// PageSelected fires only when the page changes, so the first page's bullet is
					// tinted here.
					listBullets [0].SetColorFilter (_filterColor);
					viewPager.PageSelected += (s, e) => {

						if (PositionChanged != null)
							PositionChanged(e.Position);
						if (adapter.posH.ContainsKey(e.Position))
							if (_updateH != null)
						_updateH(e.Position, adapter.posH[e.Position]);

					};

					// The extra bullet, tagged with the question count, stands for the closing
					// page that the adapter adds on the same Done. It is tinted at once because
					// the adapter moves the pager to that page.
					surveyManager.Done += () => {
						var img = new ImageView (context);
						img.LayoutParameters = paramsImg;
						img.SetImageResource (Resource.Drawable.bullet);
						img.Tag = surveyManager.Count;
						pageCount.AddView (img);
						listBullets.Add (img);

						img.SetColorFilter (_filterColor);
						this.PositionChanged += (pos) => {
							if ((int)img.Tag == pos)
								img.SetColorFilter (_filterColor);
							else
								img.ClearColorFilter ();

						};
					};

				}
			}
		}

		private Color _filterColor;
		private Action<int, int> _updateH;
		private QuestionSliderAdapter adapter;
		/// <summary>
		/// Raised with the new page index from PageSelected, with one handler per bullet.
		/// </summary>
		private event Action<int> PositionChanged;

		public void NotifyDataSetChanged() {
			if (adapter == null)
				return;
			adapter.NotifyDataSetChanged ();
		}

		/// <summary>
		/// Question slider adapter.
		/// </summary>
		class QuestionSliderAdapter : Android.Support.V4.App.FragmentStatePagerAdapter {
			/// <summary>
			/// Fragments call this with their page index and their title's measured height.
			/// </summary>
			public Action<int, int> updateH;

			/// <summary>
			/// One pager page: either a question with radio answers and a confirm control, or, at
			/// index Count, the survey's end message. Page and adapter reach it through fields set
			/// in NewInstance.
			/// </summary>
			private class QuestionSliderFragmentManager : Android.Support.V4.App.Fragment {
				private int _page;

				private QuestionSliderAdapter _adapter;

				public QuestionSliderFragmentManager() { }

				public static QuestionSliderFragmentManager NewInstance(int page, Context _context, QuestionSliderAdapter adapter)
				{
					return new QuestionSliderFragmentManager { _page = page, _adapter = adapter };
				}


				public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
				{
					View view = inflater.Inflate (Resource.Layout.fragment_question, null); 

					var radioGroup = view.FindViewById<RadioGroup> (Resource.Id.radiogroup);
					var lyCheck = view.FindViewById<LinearLayout> (Resource.Id.lyCheck);

					var txtTitle = view.FindViewById<TextView> (Resource.Id.lbTitle);
					txtTitle.Typeface = Font.HelveticaBdCn;
					// A page index equal to the question count is the closing page that exists
					// only after Done. It shows EndMessage and hides the confirm control.
					if (_page == _adapter.surveyManager.Count) {
						txtTitle.Text = Core.Lang.Screens.TQuestion.Title;


						var txtEnd = new TextView (Context);
						txtEnd.Text = _adapter.surveyManager.Survey.EndMessage;
						radioGroup.AddView (txtEnd);
						lyCheck.Visibility = ViewStates.Gone;
						txtEnd.Typeface = Font.HelveticaCn;
					} else {
						// The confirm control starts disabled, and checking any answer enables it.
						lyCheck.Enabled = false;

						var item = _adapter.surveyManager [_page];

						txtTitle.Text = item.Statement;
						if (string.IsNullOrEmpty (item.Statement))
							txtTitle.Visibility = ViewStates.Gone;

						CustomRadionButton selecItem = null;
						// Each button's Tag holds its answer index, and checking a button writes
						// that index into SelectedAnswer. The button matching a saved
						// SelectedAnswer is checked only after it is in the group, so the group
						// keeps it as its single selection.
						for (int i = 0; i < item.PossibleAnswers.Count; i++) {
							var rb = new CustomRadionButton (Context);
							rb.Text = item.PossibleAnswers [i];
							rb.Tag = i;
							rb.Typeface = Font.HelveticaCn;
							rb.CheckedChange += (sender, e) => {
								if (e.IsChecked) {
									item.SelectedAnswer = (int)((CustomRadionButton)sender).Tag;
									lyCheck.Enabled = true;
								}
							};

							if (item.SelectedAnswer == i) {
								selecItem = rb;
							}

							radioGroup.AddView (rb);
						}

						if (selecItem != null)
							selecItem.Checked = true;

						// End disables every answer and the confirm control. IsAnswered does the
						// same and also marks the title with the selected background.
						Action End = () => {
							for (int i = 0; i < radioGroup.ChildCount; i++) {
								radioGroup.GetChildAt (i).Enabled = false;
							}
							lyCheck.Enabled = false;
						};

						Action IsAnswered = () => {
							End();
							txtTitle.SetBackgroundResource(Resource.Drawable.my_selected_round);
						};

						var context = _adapter.context;
						// The confirm control disables itself on touch so that a second touch does
						// not send again. It sends only when an answer is chosen (SelectedAnswer
						// -1 means none) and the survey is active, doing the send on a pool thread
						// and handling the result on the UI thread.
						lyCheck.OnTouch(() => {
							lyCheck.Enabled = false;
							if (item.SelectedAnswer != -1 && _adapter.surveyManager.IsActive) {
								LoadingView.ShowLoadingView (context);
								System.Threading.ThreadPool.QueueUserWorkItem((object state) => {
									var q = _adapter.surveyManager[_page];
									_adapter.surveyManager.Send(q, (bool result, NetError error) => {
										// The answer is locked once it is saved; after a failed send the error
										// shows and the confirm control is enabled again for another try.
										context.RunOnUiThread(() => {
											if (result)
												IsAnswered();
											else {
												BaseActivity.ShowNetError(context, error);
												lyCheck.Enabled = _adapter.surveyManager.IsActive;
											}
										});

									});
									LoadingView.HideLoadingView (context);
								});
							}
						});

						// When the page is rebuilt, an answer already sent is locked and marked,
						// while an inactive survey only locks the page.
						if (item.IsSent)
							IsAnswered ();
						else if (!_adapter._isActive)
							End ();


						// When the countdown ends, every page built so far locks its answers.
						_adapter.surveyManager.CountdownEnd += End;

					}

					// Each layout pass reports this page's title height to updateH, which caches
					// it in posH.
					var listener = new Ralrarex.Droid.Views.GlobalLayoutListener (txtTitle, true);
					listener.GlobalLayout += (sender, e) => {
						var action = _adapter.updateH;
						if (action == null)
							return;
						action(_page, txtTitle.MeasuredHeight);
					};

					return view;
				}

				public override void OnDestroy ()
				{
					base.OnDestroy ();

					GC.Collect ();
				}
			}

			/// <summary>
			/// A radio button with 7 dp margins on the left, top and bottom, white text, and
			/// checked or unchecked images swapped on every CheckedChange.
			/// </summary>
			private class CustomRadionButton : RadioButton {
				public CustomRadionButton(Context context) : base(context) {
					RadioGroup.LayoutParams layoutParams;
					layoutParams = new RadioGroup.LayoutParams
						(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
					var scale = Context.Resources.DisplayMetrics.Density;
					// Converts 7 dp to pixels; at density 2 the margins are 14 px.
					var pixels = (int)(7 * scale);
					layoutParams.SetMargins (pixels, pixels, 0, pixels);
					this.LayoutParameters = layoutParams;

					if (Checked)
						SetButtonDrawable(Resource.Drawable.bt_check_checked);
					else
						SetButtonDrawable(Resource.Drawable.bt_check_unchecked);

					SetTextColor(new Color(ContextCompat.GetColor(Application.Context, Resource.Color.bw_white)));
					// TextSize takes scaled units, so the pixel dimension is divided by density:
					// 32 px at density 2 gives 16.
					this.TextSize = Context.Resources.GetDimensionPixelSize(Resource.Dimension.bullet_text_size) / Context.Resources.DisplayMetrics.Density;

					this.CheckedChange += (sender, e) => {
						if (e.IsChecked)
							SetButtonDrawable(Resource.Drawable.bt_check_checked);
						else SetButtonDrawable(Resource.Drawable.bt_check_unchecked);
					};
				}
				/// <summary>
				/// The setter prefixes three spaces, so "Yes" is stored and read back as "   Yes".
				/// Because the property is declared with new, this applies only when Text is set
				/// through a CustomRadionButton reference.
				/// </summary>
				public new string Text {
					get {
						return base.Text;
					}
					set {
						base.Text = "   " + value;
					}
				}
			}

			/// <summary>
			/// The last reported title height for each page index.
			/// </summary>
			public Dictionary<int, int> posH = new Dictionary<int, int>();

			public QuestionSliderAdapter(Android.Support.V4.App.FragmentManager fm, Activity _context, SurveyManager surveyManager, bool isActive, ViewPager viewPager) : base(fm) {
				context = _context;
				_isActive = isActive;
				this.surveyManager = surveyManager;
				// On Done, done becomes 1, so Count grows by one for the closing page, and the
				// pager then moves to that page without animation. Example: 5 questions give Count
				// 5, which becomes 6 after Done, and page index 5 is shown.
				this.surveyManager.Done += () => {
					this.done = 1;
					base.NotifyDataSetChanged();

					viewPager.SetCurrentItem(surveyManager.Count, false);

				};
			}

			Activity context;
			readonly SurveyManager surveyManager;
			bool _isActive;
			int done;

			public override int Count {
				get {
					return surveyManager.Count + done;
				}
			}

			/// <summary>
			/// Each page is a new fragment that reads its question from this adapter's
			/// SurveyManager when its view is created.
			/// </summary>
			public override Android.Support.V4.App.Fragment GetItem (int position)
			{
				return QuestionSliderFragmentManager.NewInstance (position, context, this);
			}
		}
	}
}
