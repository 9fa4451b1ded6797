namespace RuntimeWebMain.AI;

/// <summary>
/// Delegiert AI-Secret-Anfragen an den fachlich richtigen Adapter.
/// </summary>
public sealed class CompositeAiSecretStore : IAiSecretStore
{
 private readonly IReadOnlyDictionary<AiSecretSourceKind, IAiTypedSecretStore> stores;

 /// <summary>
 /// Erstellt den Composite über die registrierten typisierten Adapter.
 /// </summary>
 public CompositeAiSecretStore(IEnumerable<IAiTypedSecretStore> stores)
 {
 // Group.Single throws InvalidOperationException when two adapters share a SourceKind, so a
 // duplicate registration fails at construction. Every registered kind maps to exactly one
 // adapter.
 this.stores = stores.GroupBy(store => store.SourceKind).ToDictionary(group => group.Key, group => group.Single());
 }

 /// <inheritdoc />
 public Task<string> ResolveAsync(AiSecretReference reference, CancellationToken cancellationToken)
 {
 ArgumentNullException.ThrowIfNull(reference);
 // An unregistered source kind throws instead of returning a task, so the caller sees the failure
 // synchronously.
 return stores.TryGetValue(reference.SourceKind, out var store)
 ? store.ResolveAsync(reference, cancellationToken)
 : throw new InvalidOperationException($"Für die Secret-Quelle '{reference.SourceKind}' ist kein Store registriert.");
 }
}
