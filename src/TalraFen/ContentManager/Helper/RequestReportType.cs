/*
 * Request or report kind, with the lowercase name held in Description.
 */
using System.ComponentModel;

namespace TalraFen.ContentManager.Helper
{
    public enum RequestReportType
    {
        [Description("request")]
        Request,
        [Description("report")]
        Report
    }
}
