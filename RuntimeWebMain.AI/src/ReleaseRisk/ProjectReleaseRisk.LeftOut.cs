// Left out of the build: second copies of types that build elsewhere with all these members, kept beside ProjectReleaseRisk.cs.
/// <summary>Assumption applied by a release-risk counterfactual.</summary>
public enum ProjectReleaseRiskCounterfactualAssumption
{
    /// <summary>All not-tested results are assumed to succeed.</summary>
    AllNotTestedResultsSucceed = 1,
    /// <summary>All failed results are assumed to succeed.</summary>
    AllFailedResultsSucceed = 2,
    /// <summary>All visible requirements are assumed to be covered.</summary>
    AllVisibleRequirementsCovered = 3,
    /// <summary>All changed paths are assumed to be mapped.</summary>
    AllChangedPathsMapped = 4
}

/// <summary>Change of the release risk under a counterfactual assumption.</summary>
public enum ProjectReleaseRiskCounterfactualChange
{
    /// <summary>The risk is unchanged.</summary>
    Unchanged = 1,
    /// <summary>The risk improved.</summary>
    Improved = 2,
    /// <summary>The risk worsened.</summary>
    Worsened = 3,
    /// <summary>The risk changed without a clear direction.</summary>
    Changed = 4,
    /// <summary>The risk became assessable.</summary>
    BecameAssessable = 5,
    /// <summary>The risk became unassessable.</summary>
    BecameUnassessable = 6,
    /// <summary>The assumption was not simulated.</summary>
    NotSimulated = 7
}


/// <summary>Simulation status of a release-risk counterfactual.</summary>
public enum ProjectReleaseRiskCounterfactualStatus
{
    /// <summary>The assumption was simulated.</summary>
    Simulated = 1,
    /// <summary>The assumption already holds.</summary>
    AlreadySatisfied = 2,
    /// <summary>The assumption cannot be simulated.</summary>
    NotSimulatable = 3
}
