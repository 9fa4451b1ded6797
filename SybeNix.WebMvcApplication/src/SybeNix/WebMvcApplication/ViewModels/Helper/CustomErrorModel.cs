/*
 * Carries the details of a failed request (status code, route, requested URL, stack trace,
 * referer, user agent, accepted languages, user mail and message) as plain settable properties;
 * there is no logic.
 */
using System;
using System.Web;
using SybeNix.WebMvcApplication.Resources;

namespace SybeNix.WebMvcApplication.ViewModels.Helper
{
    public class CustomErrorModel
    {
        public int StatusCode { get; set; }
        public String ActionName { get; set; }
        public string ControllerName { get; set; }
        public string RequestedUrl { get; set; }
        public string StackTrace { get; set; }
        public Uri Referer { get; set; }
        public string UserAgent { get; set; }
        public String[] AcceptedLanguage { get; set; } 
        public String UserMail { get; set; }
        public string ErrorMessage { get; set; }
    }
}
