#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
}
#pragma warning restore 1591
