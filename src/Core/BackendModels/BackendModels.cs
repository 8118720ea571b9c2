#pragma warning disable CS0108 // il membro nasconde il membro ereditato; manca la parola chiave new
#pragma warning disable CS1591 // Manca il commento XML per il tipo o il membro '' pubblico
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Core.BackendModels
{
    /// <summary>
    /// Nested date object used wherever the JSON carries a date: the date value plus the
    /// timezone_type and timezone keys sent beside it. ConvertHelper.DateConvert copies all three
    /// fields.
    /// </summary>
    public class CustomDate
    {
        public CustomDate()
        {
        }

        /// <summary>
        /// SurveyService.Convert reads only this value and drops the two timezone fields.
        /// </summary>
        [JsonProperty("date")]
        public DateTime Date { get; set; }

        [JsonProperty("timezone_type")]
        public int TimezoneType { get; set; }

        [JsonProperty("timezone")]
        public string Timezone { get; set; }
    }

    /// <summary>
    /// One news entry of a Language block. Images and ItemOrder are untyped object, so any JSON
    /// shape binds to them; ConvertHelper.ImagesConvert later turns an images value into URL
    /// strings.
    /// </summary>
    public class News
    {
        public News()
        {
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("bodyTitle")]
        public string BodyTitle { get; set; }

        [JsonProperty("url")]
        public Url Url { get; set; }

        [JsonProperty("bodyText")]
        public string BodyText { get; set; }

        [JsonProperty("date")]
        public CustomDate Date { get; set; }

        [JsonProperty("images")]
        public object Images { get; set; }

        [JsonProperty("itemOrder")]
        public object ItemOrder { get; set; }
    }

    /// <summary>
    /// One event of a Language block. SurveyService.GetSurveyFromEvents walks these to collect
    /// surveys, resolving Speeches and EventSurvey against the lists in FieldsContent. Nullable int
    /// properties stay null when the JSON value is null, instead of becoming 0.
    /// </summary>
    public class Event
    {
        public Event()
        {
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("registrationUrl")]
        public string RegistrationUrl { get; set; }

        [JsonProperty("bodyTitle")]
        public string BodyTitle { get; set; }

        [JsonProperty("url")]
        public Url Url { get; set; }

        [JsonProperty("bodyText")]
        public string BodyText { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }

        [JsonProperty("credits")]
        public int? Credits { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("note")]
        public string Note { get; set; }

        [JsonProperty("street")]
        public string Street { get; set; }

        [JsonProperty("number")]
        public string Number { get; set; }

        [JsonProperty("eventType")]
        public int? EventType { get; set; }

        [JsonProperty("eventCategory")]
        public int? EventCategory { get; set; }

        [JsonProperty("eventPartner")]
        public int? EventPartner { get; set; }

        /// <summary>
        /// Id of the event's own survey, matched against Survey.Id; null, or an id with no matching
        /// survey, means the event adds no event-level survey.
        /// </summary>
        [JsonProperty("eventSurvey")]
        public int? EventSurvey { get; set; }

        [JsonProperty("cap")]
        public string Cap { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        /// <summary>
        /// Speech ids resolved against FieldsContent.Speeches; an id with no matching speech is
        /// skipped when surveys are built.
        /// </summary>
        [JsonProperty("speeches")]
        public IList<int> Speeches { get; set; }

        [JsonProperty("province")]
        public string Province { get; set; }

        [JsonProperty("eventStart")]
        public CustomDate EventStart { get; set; }

        [JsonProperty("bookingStart")]
        public CustomDate BookingStart { get; set; }

        [JsonProperty("eventEnd")]
        public CustomDate EventEnd { get; set; }

        /// <summary>
        /// Untyped, unlike the other three dates, so it is not read as a CustomDate and binds
        /// whatever shape the JSON gives.
        /// </summary>
        [JsonProperty("bookingEnd")]
        public object BookingEnd { get; set; }

        [JsonProperty("canConfirm")]
        public int CanConfirm { get; set; }

        [JsonProperty("images")]
        public object Images { get; set; }
    }

    /// <summary>
    /// Content for one language, selected from FieldsContent by the "it" or "en" key. Event here is
    /// a plain integer and has nothing to do with the Events list below.
    /// </summary>
    public class Language
    {
        public Language()
        {
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("event")]
        public int Event { get; set; }

        [JsonProperty("topTextFirst")]
        public string TopTextFirst { get; set; }

        [JsonProperty("topTextFirstColor")]
        public string TopTextFirstColor { get; set; }

        [JsonProperty("topTextSecond")]
        public object TopTextSecond { get; set; }

        [JsonProperty("topTextSecondColor")]
        public string TopTextSecondColor { get; set; }

        [JsonProperty("centerTextFirst")]
        public string CenterTextFirst { get; set; }

        [JsonProperty("centerTextFirstColor")]
        public string CenterTextFirstColor { get; set; }

        [JsonProperty("centerTextSecond")]
        public string CenterTextSecond { get; set; }

        [JsonProperty("centerTextSecondColor")]
        public string CenterTextSecondColor { get; set; }

        [JsonProperty("images")]
        public object Images { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// SurveyService builds its survey list from these events, for the Language returned by
        /// FieldContentExtension.GetCurrentLanguage.
        /// </summary>
        [JsonProperty("events")]
        public IList<Event> Events { get; set; }

        [JsonProperty("news")]
        public IList<News> News { get; set; }
    }

    /// <summary>
    /// One survey question with up to five answer texts. SurveyService.Convert keeps only the
    /// non-empty answers as choices and sorts questions by ItemOrder. Inside SurveyService this
    /// name is shadowed by a private nested Item, so the code there writes Core.BackendModels.Item.
    /// </summary>
    public class Item
    {
        public Item()
        {
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("question")]
        public string Question { get; set; }

        [JsonProperty("itemOrder")]
        public int ItemOrder { get; set; }

        [JsonProperty("answer1")]
        public string Answer1 { get; set; }

        [JsonProperty("answer2")]
        public string Answer2 { get; set; }

        [JsonProperty("answer3")]
        public string Answer3 { get; set; }

        [JsonProperty("answer4")]
        public string Answer4 { get; set; }

        [JsonProperty("answer5")]
        public string Answer5 { get; set; }
    }

    /// <summary>
    /// A survey definition shared by events and speeches and looked up by Id; AllowedTime is read
    /// as minutes when the countdown is built.
    /// </summary>
    public class Survey
    {
        public Survey()
        {
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("date")]
        public CustomDate Date { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("allowedTime")]
        public int AllowedTime { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("endMessage")]
        public string EndMessage { get; set; }

        /// <summary>
        /// Kept in JSON order here; SurveyService.Convert reorders the questions by ItemOrder.
        /// </summary>
        [JsonProperty("items")]
        public IList<Item> Items { get; set; }
    }

    /// <summary>
    /// A talk listed by an event. Survey holds the id of its own survey; null matches no Survey.Id,
    /// so GetSurveyFromSpeech returns no survey for it.
    /// </summary>
    public class Speech
    {
        public Speech()
        {
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("survey")]
        public int? Survey { get; set; }

        /// <summary>
        /// Integer value, not a nested Speaker object.
        /// </summary>
        [JsonProperty("speaker")]
        public int Speaker { get; set; }

        [JsonProperty("speechDate")]
        public CustomDate SpeechDate { get; set; }
    }

    /// <summary>
    /// Partner entry of FieldsContent; Images stays untyped so ConvertHelper.ImagesConvert can
    /// parse it.
    /// </summary>
    public class Partner
    {
        public Partner()
        {
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("images")]
        public object Images { get; set; }
    }

    /// <summary>
    /// Speaker entry of FieldsContent; like Partner, Images stays untyped for
    /// ConvertHelper.ImagesConvert.
    /// </summary>
    public class Speaker
    {
        public Speaker()
        {
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("images")]
        public object Images { get; set; }
    }

    /// <summary>
    /// Category entry; Logo is untyped like the image fields elsewhere.
    /// </summary>
    public class Category
    {
        public Category()
        {
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("logo")]
        public object Logo { get; set; }
    }

    /// <summary>
    /// Inside this namespace the name Type resolves to this class before System.Type from the using
    /// directive, so IList&lt;Type&gt; in FieldsContent is a list of these objects. A file that
    /// imports both System and this namespace must qualify the name, or the reference is ambiguous.
    /// </summary>
    public class Type
    {
        public Type()
        {
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("banner")]
        public object Banner { get; set; }
    }

    /// <summary>
    /// Payload of a ClientModule: per-language blocks under "it" and "en" plus lists both share.
    /// SurveyService reads Surveys and Speeches from the module whose Type is "events" and puts an
    /// empty list in place of a missing one.
    /// </summary>
    public class FieldsContent
    {
        public FieldsContent()
        {
        }

        [JsonProperty("it")]
        public Language It { get; set; }

        [JsonProperty("en")]
        public Language En { get; set; }

        [JsonProperty("surveys")]
        public IList<Survey> Surveys { get; set; }

        [JsonProperty("speeches")]
        public IList<Speech> Speeches { get; set; }

        [JsonProperty("partners")]
        public IList<Partner> Partners { get; set; }

        [JsonProperty("speakers")]
        public IList<Speaker> Speakers { get; set; }

        [JsonProperty("categories")]
        public IList<Category> Categories { get; set; }

        [JsonProperty("types")]
        public IList<Type> Types { get; set; }

        /// <summary>
        /// Has no JsonProperty attribute and an internal setter, so only code in this assembly can
        /// assign it; its type is object.
        /// </summary>
        public object Language { get; internal set; }
    }

    /// <summary>
    /// One module of the app content, told apart by Type. SurveyService uses First to pick the
    /// module whose Type is exactly "events", so it throws InvalidOperationException when there is
    /// none.
    /// </summary>
    public class ClientModule
    {
        public ClientModule()
        {
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("fields_content")]
        public FieldsContent FieldsContent { get; set; }
    }

    /// <summary>
    /// Menu entry; ItemOrder is untyped here, unlike the int ItemOrder of a survey Item.
    /// </summary>
    public class MainMenu
    {
        public MainMenu()
        {
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("itemOrder")]
        public object ItemOrder { get; set; }
    }
}
