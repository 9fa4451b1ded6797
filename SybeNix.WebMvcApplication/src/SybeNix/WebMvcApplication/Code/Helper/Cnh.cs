namespace SybeNix.WebMvcApplication.Code.Helper;

/// <summary>Controller name for routing from a controller class name, e.g. "AdminController" gives "Admin".</summary>
public static class Cnh
{
    public static string Cn(string controllerClassName) =>
        controllerClassName.EndsWith("Controller", StringComparison.Ordinal)
            ? controllerClassName[..^"Controller".Length]
            : controllerClassName;
}
