namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;

/// <summary>
/// A successful tool answer that carries its payload under "Data".
/// </summary>
public sealed record ApiOk<T>(T Data);
