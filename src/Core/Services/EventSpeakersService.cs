/*
 * Builds event, speaker, speech and survey view models from the first client module typed "events"
 * in the loaded app content. It also forwards subscription and survey-answer requests to the
 * remote event web service. Content lookups run synchronously, and the callback-based ones call
 * back before returning; the web calls answer later from their completion handlers. Category, type
 * and partner lists are rebuilt on each GetEvent or GetEvents call and matched to events by id.
 * Surveys come from one SurveyService held for the life of the instance, which Reset clears.
 */
using System.Collections.Generic;
using System.Linq;
using Core.BackendModels;
using Core.Services;
using Core.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalraFen.ContentManager;
using CustomDate = Core.BackendModels.CustomDate;
using EventService = TalraFen.Api.WebService.EventService;

namespace Core.Services
{
	public class EventSpeakersService : BaseService, IEventAndSpeakersService, ICache
	{
		/// <summary>
		/// One survey service per instance, read by GetEvent, GetEvents and GetSurveys and reset
		/// through Reset.
		/// </summary>
		private readonly SurveyService _surveyService = new SurveyService(Net.NetworkConfig.Default.ContentUrl);

		public EventSpeakersService()
		{
		}

		public void Reset()
		{
			// Only the survey service is reset; event and speaker models are rebuilt from app
			// content on every call.
			_surveyService.Reset();
		}

		public void GetSpeakers(ServiceCallback<IList<SpeakerModel>> callback)
		{
			var speakersModel = new List<SpeakerModel>();

			// Speakers are read from the module's fields directly, not from the current-language
			// content that events are read from.
			var speakers = AppConfig.Content.ClientModules.FirstOrDefault(e => e.Type == "events").FieldsContent.Speakers;

			if (speakers.Count == 0)
			{
				// An empty source gives an empty array, not null.
				callback(speakersModel.ToArray(), null);
				return;
			}

			foreach (var speaker in speakers)
			{
				var speakerMod = new SpeakerModel();
				speakerMod.Id = speaker.Id;
				speakerMod.Description = speaker.Description;
				speakerMod.Name = speaker.Name;
				// Every converted image is appended to the model's own Images list.
				var images = ConvertHelper.ImagesConvert(speaker.Images);
				foreach (var image in images)
				{
					speakerMod.Images.Add(image);
				}
				speakersModel.Add(speakerMod);
			}

			callback(speakersModel.ToArray(), null);
		}

		public void SubscribeEvent(int EventId, ServiceCallback<bool> callback)
		{
			// A new web service is built per call with the content url and the current user id.
			var eventService = new EventService(Net.NetworkConfig.Default.ContentUrl, AppConfig.UserId);
			// The current user is converted into the subscribe payload at call time; the callback
			// runs later from the completion handler.
			eventService.Subscribe(EventId, ConvertHelper.SubscribeConvert(MainApp.Instance.UserService.CurrentUser),
				(result, error) =>
				{
					// On error the callback gets false plus the converted error; otherwise the
					// service's own result is passed through with no error.
					if (error != null)
					{
						callback?.Invoke(false, ConvertHelper.ServiceErrorConvert(error));
						return;
					}
					callback?.Invoke(result, null);
				});
		}

		public EventModel GetEvent(int eventId)
		{
			// The lookup lists are built before the event is searched, so they are built even when
			// the id is not found.
			var modelCategories = GetEventCategories();
			var modelTypes = GetEventTypes();
			var modelPartners = GetEventPartners();
			var eventItem = AppConfig.Content.ClientModules.FirstOrDefault(e => e.Type == "events").FieldsContent
				.GetCurrentLanguage().Events.FirstOrDefault(e => e.Id == eventId);
			// An unknown id returns null instead of a model.
			if (eventItem == null)
				return null;
			var eventModel = new EventModel();

			eventModel.Id = eventItem.Id;
			eventModel.Title = eventItem.Title;
			eventModel.BodyTitle = eventItem.BodyTitle;
			eventModel.UrlLink = eventItem.Url.Link;
			eventModel.UrlMask = eventItem.Url.Mask;
			eventModel.BodyText = eventItem.BodyText;
			eventModel.SubscribeUrl = eventItem.RegistrationUrl;
			// A missing credit count becomes 0.
			eventModel.NrCredits = eventItem.Credits.HasValue ? eventItem.Credits.Value : 0;
			eventModel.Description = eventItem.Description;
			eventModel.Note = eventItem.Note;

			// Each optional id is matched against its lookup list; no id, or an id with no match
			// in the list, leaves the field null.
			eventModel.EventType = eventItem.EventType.HasValue ? modelTypes.Find(x => x.Id == (int)eventItem.EventType) : null;
			eventModel.EventCategory = eventItem.EventCategory.HasValue ? modelCategories.Find(x => x.Id == (int)eventItem.EventCategory) : null;
			eventModel.EventPartener = eventItem.EventPartner.HasValue ? modelPartners.Find(x => x.Id == (int)eventItem.EventPartner) : null;



			// The nullable survey id goes through text and back: 42 becomes "42" and int.Parse
			// gives 42 again; with no id the string is empty and no survey is looked up.
			string surveyId = eventItem.EventSurvey.HasValue ? eventItem.EventSurvey.ToString() : string.Empty;
			if (!string.IsNullOrEmpty(surveyId))
			{
				eventModel.EventSurvey = _surveyService.GetSurveyById(int.Parse(surveyId));

				if (eventModel.EventSurvey != null)
				{
					// Unlike GetEvents, only the event id is written onto the survey owner here.
					eventModel.EventSurvey.SurveyOwner.EventId = eventModel.Id;
				}

			}
			if (eventItem.Speeches.Count > 0)
			{
				foreach (var itemListSpeeches in eventItem.Speeches)
				{
					// Speech ids are stored as strings.
					eventModel.Speeches.Add(itemListSpeeches.ToString());
				}
			}

			eventModel.Location = eventItem.Location;
			eventModel.Street = eventItem.Street;
			eventModel.Cap = eventItem.Cap;
			eventModel.City = eventItem.City;
			eventModel.Province = eventItem.Province;
			eventModel.Number = eventItem.Number;
			// Missing start or end dates stay null.
			eventModel.StartDate = eventItem.EventStart?.ToDateModel();
			eventModel.EndDate = eventItem.EventEnd?.ToDateModel();

			var images = ConvertHelper.ImagesConvert(eventItem.Images);
			foreach (var image in images)
			{
				eventModel.ImageList.Add(image);
			}
			return eventModel;
		}

		/// <summary>
		/// Builds every event of the current language with the same mapping as GetEvent and returns
		/// them latest start first.
		/// </summary>
		public void GetEvents(ServiceCallback<EventModel[]> callback)
		{
			var eventList = new List<EventModel>();
			var modelCategories = GetEventCategories();
			var modelTypes = GetEventTypes();
			var modelPartners = GetEventPartners();
			var events = AppConfig.Content.ClientModules.FirstOrDefault(e => e.Type == "events").FieldsContent
				.GetCurrentLanguage().Events;
			if (events.Count == 0)
			{
				callback(eventList.ToArray(), null);
				return;
			}

			foreach (var item in events)
			{
				var eventModel = new EventModel();

				eventModel.Id = item.Id;
				eventModel.Title = item.Title;
				eventModel.BodyTitle = item.BodyTitle;
				eventModel.UrlLink = item.Url.Link;
				eventModel.UrlMask = item.Url.Mask;
				eventModel.BodyText = item.BodyText;
				eventModel.SubscribeUrl = item.RegistrationUrl;

				eventModel.NrCredits = item.Credits.HasValue ? item.Credits.Value : 0;
				eventModel.Description = item.Description;
				eventModel.Note = item.Note;

				eventModel.EventType = item.EventType.HasValue ? modelTypes.Find(x => x.Id == (int)item.EventType) : null;
				eventModel.EventCategory = item.EventCategory.HasValue ? modelCategories.Find(x => x.Id == (int)item.EventCategory) : null;
				eventModel.EventPartener = item.EventPartner.HasValue ? modelPartners.Find(x => x.Id == (int)item.EventPartner) : null;


				string surveyId = item.EventSurvey.HasValue ? item.EventSurvey.ToString() : string.Empty;
				if (!string.IsNullOrEmpty(surveyId))
				{
					eventModel.EventSurvey = _surveyService.GetSurveyById(int.Parse(surveyId));

					//add event id to object
					if (eventModel.EventSurvey != null)
					{
						// Beyond the event id, the owner is marked as an event owner and given the
						// survey title, the event title as subtitle and the event description.
						var surveyOwner = eventModel.EventSurvey.SurveyOwner;
						surveyOwner.EventId = eventModel.Id;
						surveyOwner.Owner = Owner.Event;
						surveyOwner.Title = eventModel.EventSurvey.Title;
						surveyOwner.SubTitle = eventModel.Title;
						surveyOwner.Description = eventModel.Description;
					}
				}
				if (item.Speeches.Count > 0)
				{
					foreach (var itemListSpeeches in item.Speeches)
					{
						eventModel.Speeches.Add(itemListSpeeches.ToString());
					}
				}

				eventModel.Location = item.Location;
				eventModel.Street = item.Street;
				eventModel.Cap = item.Cap;
				eventModel.City = item.City;
				eventModel.Province = item.Province;
				eventModel.Number = item.Number;
				eventModel.StartDate = item.EventStart?.ToDateModel();
				eventModel.EndDate = item.EventEnd?.ToDateModel();

				var images = ConvertHelper.ImagesConvert(item.Images);
				foreach (var image in images)
				{
					eventModel.ImageList.Add(image);
				}

				eventList.Add(eventModel);
			}

			// Sorting by start date descending puts the latest event first and events with no
			// start date last.
			if (eventList != null)
				eventList = eventList.OrderByDescending(evnt => evnt.StartDate?.Date).ToList();
			callback(eventList.ToArray(), null);
		}

		/// <summary>
		/// Returns null rather than an empty list when there are no categories; GetEventTypes does
		/// the same, while GetEventPartners returns an empty list.
		/// </summary>
		private List<EventCategoriesModel> GetEventCategories()
		{
			var list = new List<EventCategoriesModel>();
			var categories = AppConfig.Content.ClientModules.FirstOrDefault(e => e.Type == "events").FieldsContent.Categories;
			var language = Lang.LanguageManager.Default.Locale.ShortName;
			if (categories.Count == 0)
			{
				return null;
			}

			foreach (var item in categories)
			{
				var eventItem = new EventCategoriesModel();
				eventItem.Id = item.Id;
				eventItem.Color = item.Color;
				eventItem.Description = item.Description;
				// Each category keeps only the first converted logo image, none when the list is
				// empty.
				eventItem.Logo = ConvertHelper.ImagesConvert(item.Logo).FirstOrDefault();
				list.Add(eventItem);
			}
			return list;
		}
		private List<EventTypesModel> GetEventTypes()
		{
			var list = new List<EventTypesModel>();
			var types = AppConfig.Content.ClientModules.FirstOrDefault(e => e.Type == "events").FieldsContent.Types;
			var language = Lang.LanguageManager.Default.Locale.ShortName;
			if (types.Count == 0)
			{
				return null;
			}

			foreach (var item in types)
			{
				var eventItem = new EventTypesModel();
				eventItem.Id = item.Id;
				eventItem.Description = item.Description;
				// Each type keeps only the first converted banner image, none when the list is
				// empty.
				eventItem.Banner = ConvertHelper.ImagesConvert(item.Banner).FirstOrDefault();
				list.Add(eventItem);
			}
			return list;
		}
		private List<EventPartenersModel> GetEventPartners()
		{

			var list = new List<EventPartenersModel>();
			var partners = AppConfig.Content.ClientModules.FirstOrDefault(e => e.Type == "events").FieldsContent.Partners;
			var language = Lang.LanguageManager.Default.Locale.ShortName;
			if (partners.Count == 0)
			{
				return list;
			}

			foreach (var item in partners)
			{
				var eventItem = new EventPartenersModel();
				eventItem.Id = item.Id;
				eventItem.Description = item.Description;
				// Partners keep all their converted images, not just the first.
				eventItem.ImageList = ConvertHelper.ImagesConvert(item.Images).ToList();
				list.Add(eventItem);
			}
			return list;
		}

		/// <summary>
		/// Joins the event's speech ids to the module's speeches, speakers and surveys by id and
		/// returns one entry per speech found.
		/// </summary>
		public void GetEventSpeakers(int eventId, ServiceCallback<EventSpeakerModel[]> callback)
		{
			var list = new List<EventSpeakerModel>();
			var clientModule = AppConfig.Content.ClientModules.FirstOrDefault(x => x.Type == "events");


			// Without an events module the callback gets an empty array.
			if (clientModule == null)
			{
				callback.Invoke(list.ToArray(), null);
				return;
			}

			//filter event
			var evnt = clientModule.FieldsContent.GetCurrentLanguage().Events.FirstOrDefault(x => x.Id == eventId);
			var eventSpeeches = evnt.Speeches;
			foreach (var itemListSpeeches in eventSpeeches)
			{
				var speech = clientModule.FieldsContent.Speeches.FirstOrDefault(x => x.Id == itemListSpeeches);
				// A speech id missing from the speeches is skipped.
				if (speech == null)
					continue;

				// A speaker or survey id with no match gives null; the entry is still built, with
				// a null speaker name or survey title.
				var speaker = clientModule.FieldsContent.Speakers.FirstOrDefault(x => x.Id == speech.Speaker);

				var survey = clientModule.FieldsContent.Surveys.FirstOrDefault(x => x.Id == speech.Survey);

				EventSpeakerModel eventSpeakerModel = new EventSpeakerModel();
				eventSpeakerModel.EventId = eventId;
				// The owner ties the survey to this event and speech and carries the speech title
				// and description.
				SurveyOwner surveyOwner = new SurveyOwner()
				{
					EventId = evnt.Id,
					SpeechId = speech.Id,
					Owner = Owner.Speech,
					SurveyRef = survey,
					Title = survey == null ? null : survey.Title,
					SubTitle = speech.Title,
					Description = speech.Description
				};
				eventSpeakerModel.Survey = SurveyService.Convert(survey, surveyOwner);
				eventSpeakerModel.NameSpeaker = speaker?.Name;
				eventSpeakerModel.TitleSpeech = speech.Title;
				eventSpeakerModel.TitleEvent = evnt.Title;
				eventSpeakerModel.DescriptionSpeech = speech.Description;
				var images = ConvertHelper.ImagesConvert(speaker?.Images);
				// Only the first speaker image is kept.
				if (images.Count > 0)
				{
					eventSpeakerModel.ImageSpeaker = images[0];
				}
				eventSpeakerModel.StartDate = speech.SpeechDate;
				list.Add(eventSpeakerModel);


			}
			// Speeches are sorted oldest first, the opposite of the event list order; those without
			// a date come first.
			EventSpeakerModel[] dateSortedEventSpeakerModels = list.OrderBy(arg => arg.StartDate?.Date).ToArray();
			callback.Invoke(dateSortedEventSpeakerModels, null);
		}

		public void GetSurveys(ServiceCallback<SurveyModel[]> callback)
		{
			// Hands back the survey service's current surveys as an array.
			callback?.Invoke(_surveyService.Surveys.ToArray(), null);
		}

		public void GetSurveyAnswers(int surveyId, ServiceCallback<SurveyAnswer[]> callback)
		{
			var service = new EventService(Net.NetworkConfig.Default.ContentUrl, AppConfig.UserId);

			// The answers request returns raw JSON text, which is parsed here.
			service.GeAnswers(surveyId, (jsonString, error) =>
			{
				if (error != null)
				{
					callback?.Invoke(null, ConvertHelper.ServiceErrorConvert(error));
					return;
				}

				var jsonObject = JObject.Parse(jsonString);

				// Answers are read only when success is true and data.answers exists; any other
				// shape gives the callback null with no error.
				if (jsonObject != null && jsonObject["success"] != null && jsonObject.Value<bool>("success") &&
					jsonObject["data"] != null && jsonObject["data"]["answers"] != null)
				{
					var answers = jsonObject["data"]["answers"];

					SurveyAnswer item;
					var all = new List<SurveyAnswer>();
					// Each answer is a property whose name is the answer id and whose value is the
					// answer body: for "7": {...} the body is deserialized and Id is set to 7.
					foreach (JToken token in answers)
					{
						var x = (JProperty)token;
						item = JsonConvert.DeserializeObject<SurveyAnswer>(x.Value.ToString());
						item.Id = int.Parse(x.Name);
						all.Add(item);
					}

					var result = all.ToArray();
					callback?.Invoke(result, null);
				}
				else
				{
					callback?.Invoke(null, null);
				}
			});
		}

		/// <summary>
		/// Uses the same answers request as GetSurveyAnswers but only checks its outcome.
		/// </summary>
		public void IsSurveyClose(int surveyId, ServiceCallback<bool> callback)
		{
			var service = new EventService(Net.NetworkConfig.Default.ContentUrl, AppConfig.UserId);

			service.GeAnswers(surveyId, (jsonString, error) =>
			{
				if (error != null)
				{
					// On error the survey is reported open (false) together with the converted
					// error.
					callback?.Invoke(false, ConvertHelper.ServiceErrorConvert(error));
					return;
				}

				var jsonObject = JObject.Parse(jsonString);

				// Reports open (false) only when success is false and data.answers is the text
				// "open"; any other reply, including a successful one, reports closed (true).
				if (jsonObject != null && jsonObject["success"] != null && !jsonObject.Value<bool>("success") &&
					jsonObject["data"] != null && jsonObject["data"]["answers"] != null &&
					jsonObject["data"].Value<string>("answers") == "open")
				{
					callback?.Invoke(false, null);
				}
				else
				{
					callback?.Invoke(true, null);
				}
			});
		}
	}

}
