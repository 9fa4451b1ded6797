/*
 * Wraps a test case so it can be listed through ITitle, passing both titles through to the case.
 * It also offers an edit transaction whose Commit and Dispose forward to a release review
 * transaction opened on the given project.
 */
using System;
using System.Diagnostics;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;

[DebuggerDisplay("'{TitleIntelligent}'")]
public class TestCaseHolder : ITitle
{
    public TestCaseHolder(TestCase testCase)
    {
        this.TestCase = testCase;
    }

    public TestCase TestCase { get; }

    public string Title
    {
        get { return this.TestCase.Title; }
        // Titles are read-only through this wrapper; any assignment throws NotSupportedException.
        set { throw new NotSupportedException(); }
    }

    public string TitleIntelligent
    {
        get { return this.TestCase.TitleIntelligent; }
    }

    public override string ToString()
    {
        return this.TitleIntelligent;
    }
}

public sealed class TestLibraryEditTransaction : IDisposable
{
    private readonly ReleaseReviewTransaction transaction;

    public TestLibraryEditTransaction(Projects.Project project)
    {
        transaction = new ReleaseReviewTransaction(project);
    }

    public void Commit()
    {
        transaction.Commit();
    }

    public void Dispose()
    {
        transaction.Dispose();
    }
}
