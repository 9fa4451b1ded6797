/*
 * Nine internal enums that name integer codes for Mantis access levels, ETA, state, priority,
 * projection, reproducibility, resolution, severity and view state. Any int casts to these types,
 * so a code with no member, such as 35, stays an unnamed value.
 */
using System.Diagnostics.CodeAnalysis;

namespace BugTrackerApi.Implementations.MantisBT.Models
{
    /// <summary>
    /// Values rise from Anybody (0) to Nobody (100), so comparing two levels by number orders them.
    /// DefaultAccessLevel is -1 and compares lower than all of them.
    /// </summary>
    internal enum MantisAccessLevel
    {
		Anybody = 0,
        Viewer = 10,
        Reporter = 25,
        Updater = 40,
        Developer = 55,
        Manager = 70,
        Administrator = 90,
        Nobody = 100,
        DefaultAccessLevel = -1
    }

    /// <summary>
    /// Eta values.
    /// </summary>
    internal enum MantisEta
    {
        NONE = 10,
        LessThenOneDay = 20,
        TwoTillThreeDays = 30,
        LessThenOneWeek = 40,
        LessThenOneMonth = 50,
        MoreThenOneMonth = 60
    }

    /// <summary>
    /// The codes skip 60 and 70, so a value between Assinged and Resolved has no name.
    /// </summary>
    internal enum MantisIssueState
	{
		New = 10,
        Feedback = 20,
        Acknowledged = 30,
        Confirmed = 40,
        Assinged = 50,
        Resolved = 80,
        Closed = 90
    }

    internal enum MantisPriority
    {
        NONE = 10,
        LOW = 20,
        NORMAL = 30,
        HIGH = 40,
        URGENT = 50,
        IMMEDIATE = 60
    }

    internal enum MantisProjection
    {
        NONE = 10,
        Tweak = 30,
        MinorFix = 50,
        MajorRework = 70,
        Redesign = 90
    }

    internal enum MantisReproducibility
    {
		Always = 10,
        Sometimes = 30,
        Random = 50,
        HaveNotTried = 70,
        UnableToDuplicate = 90,
        NA = 100
    }

    internal enum MantisResolution
    {
        OPEN = 10,
        FIXED = 20,
        REOPENED = 30,
        UNABLE_TO_DUPLICATE = 40,
        NOT_FIXABLE = 50,
        DUPLICATE = 60,
        NOT_A_BUG = 70,
        SUSPENDED = 80,
        WONT_FIX = 90
    }

	internal enum MantisSeverity
	{
		FEATURE = 10,
		TRIVIAL = 20,
		TEXT = 30,
		TWEAK = 40,
		MINOR = 50,
		MAJOR = 60,
		CRASH = 70,
		BLOCK = 80
    }

    internal enum MantisViewState
    {
		Public = 10,
		Private = 50
    }

}
