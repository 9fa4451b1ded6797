/*
 * Passes invalidated object names to listeners; null means the whole cache was cleared.
 */
namespace Ralvenor.VoyagerLibrary.Core.Data.Caching;

public class InvalidatedDataEventArgs(IList<string>? relatedObjectNames) : EventArgs
{
    public IList<string>? RelatedObjectNames { get; } = relatedObjectNames;
}
