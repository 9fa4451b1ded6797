/*
 * Wraps exactly one test unit, test case or test case variant so that a single node type can hold
 * any of them. Each constructor sets one of the three properties plus Mode, and leaves the other
 * two null. Title and TitleIntelligent pick the target by Mode, while Value picks by which
 * property is non-null. Nothing changes after construction.
 */
using System;
using System.Diagnostics;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;

[DebuggerDisplay("{Mode}, '{TitleIntelligent}'")]
public class TestUnitOrCaseOrVariantHolder : ITitle
{
    /// <summary>
    /// TestSuitHolder is the mode for a wrapped TestUnit.
    /// </summary>
    public enum HolderMode
    {
        TestSuitHolder,
        TestCaseHolder,
        TestCaseVariantHolder
    }

    /// <summary>
    /// Accepts only TestUnit, TestCase or TestCaseVariant. Any other type, including null, throws
    /// ArgumentException.
    /// </summary>
    public TestUnitOrCaseOrVariantHolder(object testSuitOrCaseOrVariant)
    {
        if (testSuitOrCaseOrVariant is TestUnit testUnit)
        {
            this.TestUnit = testUnit;
            this.Mode = HolderMode.TestSuitHolder;
        }
        else if (testSuitOrCaseOrVariant is TestCase testCase)
        {
            this.TestCase = testCase;
            this.Mode = HolderMode.TestCaseHolder;
        }
        else if (testSuitOrCaseOrVariant is TestCaseVariant testCaseVariant)
        {
            this.TestCaseVariant = testCaseVariant;
            this.Mode = HolderMode.TestCaseVariantHolder;
        }
        else
        {
            throw new ArgumentException();
        }
    }

    /// <summary>
    /// The typed constructors set the mode even when the argument is null, so Value and the titles
    /// may then be null.
    /// </summary>
    public TestUnitOrCaseOrVariantHolder(TestUnit testUnit)
    {
        this.TestUnit = testUnit;
        this.Mode = HolderMode.TestSuitHolder;
    }

    public TestUnitOrCaseOrVariantHolder(TestCase testCase)
    {
        this.TestCase = testCase;
        this.Mode = HolderMode.TestCaseHolder;
    }

    public TestUnitOrCaseOrVariantHolder(TestCaseVariant testCaseVariant)
    {
        this.TestCaseVariant = testCaseVariant;
        this.Mode = HolderMode.TestCaseVariantHolder;
    }

    public TestUnit TestUnit { get; }

    public TestCase TestCase { get; }

    public TestCaseVariant TestCaseVariant { get; }

    /// <summary>
    /// The first non-null of TestUnit, TestCase and TestCaseVariant is returned, in that order.
    /// </summary>
    public DBObjectBase Value
    {
        // Value ignores Mode. For a holder built from a null TestCase, all three properties are
        // null, so the chain falls through to TestCaseVariant and returns null.
        get { return this.TestUnit == null ? (this.TestCase == null ? this.TestCaseVariant : this.TestCase) : this.TestUnit; }
    }

    public HolderMode Mode { get; }

    public string Title
    {
        get
        {
            // The default arm can only be reached if Mode holds a value outside the enum, which no
            // constructor sets.
            return this.Mode switch
            {
                HolderMode.TestSuitHolder => this.TestUnit?.Title,
                HolderMode.TestCaseHolder => this.TestCase?.Title,
                HolderMode.TestCaseVariantHolder => this.TestCaseVariant?.Title,
                _ => throw new ArgumentOutOfRangeException(),
            };
        }
        // The holder is read-only, so the setter required by ITitle throws NotSupportedException.
        // A title can only change through the wrapped object itself.
        set { throw new NotSupportedException(); }
    }

    public string TitleIntelligent
    {
        get
        {
            // A null target yields a null title rather than an exception.
            return this.Mode switch
            {
                HolderMode.TestSuitHolder => this.TestUnit?.TitleIntelligent,
                HolderMode.TestCaseHolder => this.TestCase?.TitleIntelligent,
                HolderMode.TestCaseVariantHolder => this.TestCaseVariant?.TitleIntelligent,
                _ => throw new ArgumentOutOfRangeException(),
            };
        }
    }

    public override string ToString()
    {
        // This can return null when a typed constructor was given null.
        return this.TitleIntelligent;
    }
}
