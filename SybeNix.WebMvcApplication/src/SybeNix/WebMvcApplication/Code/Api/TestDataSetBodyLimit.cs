/*
 * Gives the request body size limit for an operation name. The six listed save, import preview and
 * vendor migration operations get 6 MiB (6,291,456 bytes), and every other name gets 1 MiB.
 * Matching is exact and case-sensitive.
 */
namespace SybeNix.WebMvcApplication.Code.Api;

internal static class TestDataSetBodyLimit
{
    internal const int MaximumBytes = 6 * 1024 * 1024;
    internal static int For(string operation) =>
        operation == "garravio_test_data_set_save" || operation == "garravio_test_data_set_import_preview" ||
        operation is "garravio_vendor_migration_preview" or "garravio_vendor_migration_apply" ||
        operation is "garravio_vendor_migration_background_preview" or
                     "garravio_vendor_migration_background_apply"
            ? MaximumBytes
            : 1024 * 1024;
}
