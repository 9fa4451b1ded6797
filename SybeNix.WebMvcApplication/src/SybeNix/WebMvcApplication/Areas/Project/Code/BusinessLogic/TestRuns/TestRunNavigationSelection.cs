/*
 * Turns a list length, a current index and a navigation direction into the index to show, its
 * neighbour indexes and a position marker for previous and next controls. Create holds all the
 * logic: it checks the count, clamps and steps the index without wrapping, then derives the
 * neighbours and position from the result. The record only carries these four values through
 * init-only properties. Deconstruct unpacks them in constructor order.
 */
using System;
using System.Linq;
using System.Security.Claims;
using DevExtreme.AspNet.Data;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PlannedTestCase;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;

using TestCasePosition = SybeNix.WebMvcApplication.ViewModels.TestRun.TestCasePosition;
using NavigationDirection = SybeNix.WebMvcApplication.ViewModels.TestRun.NavigationDirection;

public sealed record TestRunNavigationSelection
{
    /// <summary>
    /// Parameter names match the property names, so the assignments need this. to reach the
    /// properties.
    /// </summary>
    public TestRunNavigationSelection(
        int Index,
        int? PreviousIndex,
        int? NextIndex,
        TestCasePosition Position)
    {
        this.Index = Index;
        this.PreviousIndex = PreviousIndex;
        this.NextIndex = NextIndex;
        this.Position = Position;
    }

    /// <summary>
    /// The direction is checked only after the empty case, so an undefined direction with a count
    /// of 0 returns the empty selection instead of throwing.
    /// </summary>
    public static TestRunNavigationSelection Create(
        int count,
        int selectedIndex,
        NavigationDirection direction)
    {
        // Zero is allowed and yields an empty selection; negative counts throw.
        ArgumentOutOfRangeException.ThrowIfNegative(count);

        if (count == 0)
        {
            // Index -1 marks that nothing can be selected, and both neighbours are null so no step
            // is offered.
            return new(
                Index: -1,
                PreviousIndex: null,
                NextIndex: null,
                Position: TestCasePosition.FirstAndLast);
        }

        // The incoming index is clamped first, so stepping from an out-of-range value starts at an
        // edge.
        selectedIndex = Math.Clamp(selectedIndex, 0, count - 1);
        // Steps stop at the ends instead of wrapping: Next from 4 of 5 stays at 4, Prev from 0
        // stays at 0.
        selectedIndex = direction switch
        {
            NavigationDirection.Next => Math.Min(selectedIndex + 1, count - 1),
            NavigationDirection.Prev => Math.Max(selectedIndex - 1, 0),
            NavigationDirection.None => selectedIndex,
            _ => throw new ArgumentOutOfRangeException(nameof(direction), direction, null)
        };

        // For count 5 and index 2: previous 1, next 3, Middle; for index 4: previous 3, next null,
        // Last.
        return new(
            Index: selectedIndex,
            PreviousIndex: selectedIndex > 0 ? selectedIndex - 1 : null,
            NextIndex: selectedIndex < count - 1 ? selectedIndex + 1 : null,
            Position: count == 1
                ? TestCasePosition.FirstAndLast
                : selectedIndex == 0
                    ? TestCasePosition.First
                    : selectedIndex == count - 1
                        ? TestCasePosition.Last
                        : TestCasePosition.Middle);
    }

    /// <summary>
    /// Lies in 0 to count - 1 whenever count is above zero, and is -1 otherwise.
    /// </summary>
    public int Index
    {
        get;
        init;
    }

    /// <summary>
    /// Null exactly when Index is 0 or the selection is empty, mirroring NextIndex at the other
    /// end.
    /// </summary>
    public int? PreviousIndex
    {
        get;
        init;
    }

    public int? NextIndex
    {
        get;
        init;
    }

    public TestCasePosition Position
    {
        get;
        init;
    }

    /// <summary>
    /// Create(5, 2, NavigationDirection.Next) deconstructs to 3, 2, 4 and Middle.
    /// </summary>
    public void Deconstruct(
        out int Index,
        out int? PreviousIndex,
        out int? NextIndex,
        out TestCasePosition Position)
    {
        Index = this.Index;
        PreviousIndex = this.PreviousIndex;
        NextIndex = this.NextIndex;
        Position = this.Position;
    }
}
