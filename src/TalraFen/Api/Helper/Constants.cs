namespace TalraFen.Api.Helper
{
    /// <summary>
    /// Constants for api urls
    /// </summary>
    public static class Constants
    {
        /// <remarks>{0}-client id</remarks>
        public const string CLIENT_MODULES_URL = "api/client/{0}/modules";
        /// <summary>
        /// {0}-client id; {1}-user value.
        /// </summary>
        public const string CLIENT_MODULES_USER_URL = "api/client/{0}/modules/{1}";
        
        /// <remarks>{0}-client id</remarks>
        public const string CLIENT_SETTINGS_URL = "api/client/{0}";

        /// <remarks>{0}-client id</remarks>
        public const string CUSTOM_LABELS_URL = "api/custom-labels/{0}";

        /// <remarks>{0}-client id</remarks>
        public const string CONTENT_LOADER_AGENT_AUTH_URL = "api/content-loader/auth-agent/{0}";

        /// <remarks>{0}-client id</remarks>
        public const string SEND_ORDER_URL = "api/order-catalog/order/{0}";

        /// <summary>
        /// Takes no placeholder.
        /// </summary>
        public const string CONTENT_LOADER_AVAILABLE_MODULES_URL = "api/content-loader/available-modules";

        /// <remarks>{0}-client id</remarks>
        public const string CONTENT_LOADER_MODULES_UPLOAD_URL = "api/content-loader/content/save/{0}";

        /// <remarks>{0}-client id; {1}-event id</remarks>
        public const string EVENT_CONFIRMATION_URL = "api/event-confirm/{0}/{1}";

        /// <remarks>{0}-client id;</remarks>
        public const string USER_INFO_URL = "api/user/{0}";

        /// <remarks></remarks>
        public const string CREATE_USER_URL = "api/user";

        /// <remarks>{0}-client id;</remarks>
        public const string NEW_REQUEST_REPORT_URL = "api/request-report/new/{0}";

        /// <remarks>{0}-client id; Return all requests and reports</remarks>
        public const string GET_REQUEST_AND_REPORT_URL = "api/request-report/all/{0}";

        /// <remarks>{0}-request id; Return all requests answers</remarks>
        public const string GET_REQUEST_AND_REPORT_ANSWERS_URL = "api/request-report/request-get-answers/{0}";

        /// <remarks>{0}-client id </remarks>
        public const string REQUEST_REPORT_CATEGORIES_URL = "api/request-report/request-categories/{0}";

        /// <remarks>{0}-request id </remarks>
        public const string SEND_REQUEST_REPORT_ANSWER_URL = "api/request-report/answer/{0}";

        /// <remarks>{0}-message id </remarks>
        public const string DELETE_REQUEST_REPORT_ANSWER_URL = "api/request-report/delete/{0}";

        /// <remarks>{0}-message id </remarks>
        public const string UPDATE_REQUEST_REPORT_ANSWER_URL = "api/request-report/update-status/{0}";

        /// <remarks>{0}-message id </remarks>
        public const string HIDE_REQUEST_REPORT_URL = "api/request-report/hide-request/{0}";

        /// <remarks>{0}-notification id </remarks>
        public const string UPDATE_NOTIFICATION_URL = "api/notification/edit/{0}";

        /// <remarks>{0}-client id </remarks>
        public const string GET_UPDATES_URL = "api/get-updates/{0}";

        /// <remarks>{0}-client id</remarks>
        public const string SEND_USER_LOCATION_URL = "api/geo-marketing/{0}";

		/// <remarks>{0}-item id</remarks>
		public const string GET_ITEM_POSTS_URL = "api/item-posts/all/{0}";

		/// <remarks>{0}-client id</remarks>
		public const string ADD_ITEM_POST_URL = "api/add-post/{0}";

		/// <remarks>{0}-client id</remarks>
		public const string ADD_SIMPLE_ORDER_URL = "api/add-simple-order/{0}";

        /// <remarks>{0}-client id</remarks>
        public const string LIKE_UNLIKE_ITEM_URL = "api/like-item/{0}";

        /// <remarks>{0}-client id</remarks>
        public const string GET_TOTAL_LIKES_POSTS_NUMBER_URL = "api/get-like-post-numbers/{0}";

        /// <remarks>{0}-client id {1} item id</remarks>
        public const string GET_LIKED_ITEMS = "api/get-liked-items/{0}/{1}";

        /// <remarks>{0}-client id</remarks>
        public const string ADD_PRODUCT="api/add-simple-product/{0}/{1}";
    }
}
