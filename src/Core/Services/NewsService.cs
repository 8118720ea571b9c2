/*
 * Serves news items, downloadable items and device notifications as view models. News and
 * downloads come from two client modules picked by id and are read lazily into cached lists. Reset
 * clears those lists, so the next access rereads current content. Notifications are read straight
 * from the notification manager on each call.
 */
using Core.BackendModels;
using System.Collections.Generic;
using System.Linq;
using Core.Services;
using Core.ViewModels;
using TalraFen.ContentManager;

namespace Core.Services
{
	public class NewsService : INewsService, ICache
	{
		public NewsService()
		{
		}

		/// <summary>
		/// Null means not yet loaded; the properties fill these on first access.
		/// </summary>
		private IList<News> _news;
		private IList<News> _downloads;

		public IList<News> News
		{
			get
			{
				if (_news == null)
				{
					_news = GetList((int)ScreenType.News);
				}
				return _news;
			}
		}

		public IList<News> Downloads
		{
			get
			{
				if (_downloads == null)
				{
					_downloads = GetList(1109);
				}
				return _downloads;
			}
		}

		public void Reset()
		{
			_downloads = null;
			_news = null;
		}

		public void GetNotificationsNr(ServiceCallback<int> callback)
		{
			// Counts unread notifications only.
			callback?.Invoke(TalraFen.ContentManager.NotificationManager.Instance.UnReadNotifications.Length, null);
		}




		/// <summary>
		/// The notifications kept on the device, with their read marks.
		/// </summary>
		public void GetNotifications(ServiceCallback<IList<NotificationModel>> callback)
		{
			var notifications = TalraFen.ContentManager.NotificationManager.Instance.AllNotifications
				.Select(e => new NotificationModel { Id = e.Id, Title = e.Title, Details = e.Message, Read = e.Read })
				.ToList();

			callback?.Invoke(notifications, null);
		}

		public void GetNews(ServiceCallback<IList<NewsModel>> callback)
		{
			var models = Convert(News);
			if (callback != null)
				callback(models, null);
		}

		public void GetDownloads(ServiceCallback<IList<NewsModel>> callback)
		{
			var models = Convert(Downloads);
			if (callback != null)
				callback(models, null);
		}

		private IList<News> GetList(int id)
		{
			// 1100 news
			// 1109 download
			var emptyNews = new List<News>();
			var moduleNews = AppConfig.Content.ClientModules.FirstOrDefault(e => e.Id == id);

			// A missing module or missing current-language content gives an empty list, so callers
			// never get null.
			return moduleNews?.FieldsContent.GetCurrentLanguage()?.News ?? emptyNews;
		}

		private IList<NewsModel> Convert(IList<News> list)
		{
			var news = new List<NewsModel>();

			foreach (var item in list)
			{
				var newsItem = new NewsModel();
				newsItem.Id = item.Id;
				// The first image becomes the main image and the rest go to Images: three images
				// give ImgUrl the first and Images the other two, while one image leaves Images
				// empty.
				var imgUrls = ConvertHelper.ImagesConvert(item.Images).ToList();
				if (imgUrls.Count > 0)
				{
					newsItem.ImgUrl = imgUrls[0];
				}
				newsItem.Images = imgUrls.Count > 1 ? imgUrls.GetRange(1, imgUrls.Count - 1) : new List<string>();
				newsItem.Details = item.BodyText;
				newsItem.Title = item.Title;
				// Without a url, both mask and link stay unset.
				if (item.Url != null)
				{
					newsItem.MaskUrl = item.Url.Mask;
					newsItem.LinkUrl = item.Url.Link;
				}
				newsItem.StartDate = new DateModel
				{
					Date = item.Date.Date,
					TimezoneType = item.Date.TimezoneType,
					Timezone = item.Date.Timezone
				};
				news.Add(newsItem);
			}
			return news;
		}


	}
}
