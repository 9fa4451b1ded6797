/*
 * Status of one test run as filled by WebApiStatusHelper.CalcResult: state and name as text,
 * environment name, start and finish times, and counted result items.
 */
using System;

namespace SybeNix.WebMvcApplication.Code.WebApiModels
{
    public class WebApiTestRunStatusResultModel
    {
        public string State { get; set; }
        public WebApiOneItemStatusResultModel[] StatusItems { get; set; } // e.g. 2 passed, 1 failed
        public string Name { get; set; }
        public string Environment { get; set; }
        public DateTime StartedAt { get; set; }
        public DateTime FinishedAt { get; set; }
    }
}
