using SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels;

/// <summary>Một trang lịch sử đối tượng: mục gồm phiên bản, baseline và ticket; tải tiếp theo xin từ các offset trả về.</summary>
public sealed record ObjectHistoryPage(
    ObjectHistoryEntry[] Entries,
    int VersionOffset,
    int BaselineOffset,
    bool HasMore,
    int TicketOffset)
{
    public const int PageSize = 20;

    /// <summary>Tạo từ offset hiện tại: lấy PageSize+1 mục, thừa thì biết còn tiếp, gộp theo thời điểm giảm dần rồi tính offset cho phần hiển thị tiếp theo.</summary>
    public static ObjectHistoryPage Create(
        TestCaseRevision[] versions,
        IReadOnlySet<string> takeoverIds,
        LibraryBaselineSummary[] baselines,
        int versionOffset,
        int baselineOffset,
        RequirementTicketHistoryEntry[] tickets = null,
        int ticketOffset = 0)
    {
        // Versions and baselines must not be null; null tickets count as none, and a null takeover
        // set marks no revision as a takeover.
        ObjectHistoryEntry[] all = versions
            .Select(revision => new ObjectHistoryEntry(
                revision.CreatedUtc, revision, null, takeoverIds?.Contains(revision.ID) == true, null))
            .Concat(baselines.Select(baseline => new ObjectHistoryEntry(baseline.CreatedUtc, null, baseline, false, null)))
            .Concat((tickets ?? []).Select(ticket => new ObjectHistoryEntry(ticket.AtUtc, null, null, false, ticket)))
            .OrderByDescending(entry => entry.AtUtc)
            .Take(PageSize + 1) // Lấy dư một mục để biết còn tiếp hay không.
            .ToArray();
        // Offsets advance only by what is shown, so items fetched but cut off here are fetched
        // again on the next load.
        ObjectHistoryEntry[] page = all.Take(PageSize).ToArray();
        int versionsShown = page.Count(entry => entry.Revision != null);
        int baselinesShown = page.Count(entry => entry.Baseline != null);
        // Tickets get the remainder, since every other entry is a ticket. For example, 20 shown
        // with 12 revisions and 5 baselines moves the ticket offset by 3.
        return new ObjectHistoryPage(
            page,
            versionOffset + versionsShown,
            baselineOffset + baselinesShown,
            all.Length > PageSize,
            ticketOffset + page.Length - versionsShown - baselinesShown);
    }
}
