namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels;

/// <summary>Breadcrumb của trang dự án, có thể kèm một mục cha.</summary>
public sealed record ProjectPageBreadcrumb(string ProjectName, string Title, string ParentTitle = null, string ParentUrl = null);
