namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels;

/// <summary>Mô hình dialog tạo dự án.</summary>
public sealed record ProjectCreateDialog(string Title, string EditorView, object Editor, bool Open, string ReturnUrl);
