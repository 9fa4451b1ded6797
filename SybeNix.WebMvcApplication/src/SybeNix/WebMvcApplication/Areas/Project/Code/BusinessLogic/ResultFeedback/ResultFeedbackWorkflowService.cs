
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ResultFeedback;
