/*
 * Holds one blind-spot driver: an entity, a numeric id, a title and a detail code.
 */
namespace RuntimeWebMain.AI.BlindSpots;

public sealed record ProjectBlindSpotDriver(
  string Entity,
  long Id,
  string Title,
  string DetailCode);
