// Left out of the build (README): second copies of types that build elsewhere with all these members, kept beside ProjectChangeIntelligenceModels.cs.
public enum ProjectChangeManifestStatus { Planned, InDelivery, Delivered, Verified, Abandoned }
