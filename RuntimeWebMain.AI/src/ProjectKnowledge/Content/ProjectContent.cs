/*
 * Immutable records describe project content: a whole source document, the numbered chunks sharing
 * its source, project and fingerprint fields, and a search hit.
 */
namespace RuntimeWebMain.AI.ProjectKnowledge.Content;

public sealed record ProjectContentDocument(
  string SourceId,
  string ProjectReference,
  string DisplayName,
  string Extension,
  long ByteLength,
  string Fingerprint,
  string Url,
  string Text,
  string MediaKind);

public sealed record ProjectContentChunk(
  string ChunkId,
  string SourceId,
  string ProjectReference,
  string DisplayName,
  string Fingerprint,
  int Index,
  string Text,
  string Url,
  string MediaKind);

/// <summary>
/// Pairs one chunk with a numeric score and snippet text.
/// </summary>
public sealed record ProjectContentSearchHit(ProjectContentChunk Chunk, double Score, string Snippet);
