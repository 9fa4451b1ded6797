/*
 * Wraps one of a test unit, a test case or a test case variant, with a mode recording which kind
 * was given, so callers can handle the three alike. The mode is fixed at construction and selects
 * which object Title and TitleIntelligent forward to. ToString returns TitleIntelligent.
 */
using System;
using System.Diagnostics;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases
{
	[DebuggerDisplay("{_mode}, '{TitleIntelligent}'")]
	public class TestUnitOrCaseOrVariantHolder : ITitle
	{
		public enum HolderMode
		{
			TestSuitHolder,
			TestCaseHolder,
			TestCaseVariantHolder
		}

		private readonly HolderMode _mode;
		private readonly TestCase _testCase;
		private readonly TestCaseVariant _testCaseVariant;
		private readonly TestUnit _testUnit;

		/// <summary>
		/// Types are checked in the order TestUnit, TestCase, TestCaseVariant; any other type,
		/// including null, throws ArgumentException.
		/// </summary>
		public TestUnitOrCaseOrVariantHolder(object testSuitOrCaseOrVariant)
		{
			if (testSuitOrCaseOrVariant is TestUnit)
			{
				_testUnit = testSuitOrCaseOrVariant as TestUnit; 
				_mode = HolderMode.TestSuitHolder;
			}
			else if (testSuitOrCaseOrVariant is TestCase)
			{
				_testCase = testSuitOrCaseOrVariant as TestCase;
				_mode = HolderMode.TestCaseHolder;
			}
			else if (testSuitOrCaseOrVariant is TestCaseVariant)
			{
				_testCaseVariant = testSuitOrCaseOrVariant as TestCaseVariant;
				_mode = HolderMode.TestCaseVariantHolder;
			}
			else
			{
				throw new ArgumentException();				
			}
		}

		/// <summary>
		/// The typed constructors store the argument as given, so passing null yields a holder
		/// whose Value is null.
		/// </summary>
		public TestUnitOrCaseOrVariantHolder(TestUnit testUnit)
		{
			_testUnit = testUnit;
			_mode = HolderMode.TestSuitHolder;
		}

		public TestUnitOrCaseOrVariantHolder(TestCase testCase)
		{
			_testCase = testCase;
			_mode = HolderMode.TestCaseHolder;
		}

		public TestUnitOrCaseOrVariantHolder(TestCaseVariant testCaseVariant)
		{
			_testCaseVariant = testCaseVariant;
			_mode = HolderMode.TestCaseVariantHolder;
		}

		public TestUnit TestUnit
		{
			get { return _testUnit; }
		}

		public TestCase TestCase
		{
			get { return _testCase; }
		}

		public TestCaseVariant TestCaseVariant
		{
			get { return _testCaseVariant; }
		}

		/// <summary>
		/// Returns the first non-null field; since each constructor sets only one field, this is
		/// the wrapped object whatever the mode.
		/// </summary>
		public object Value
		{
			get
			{
				if (_testUnit != null) return _testUnit;
				if (_testCase != null) return _testCase;
				return _testCaseVariant;
			}
		}

		public HolderMode Mode
		{
			get { return _mode; }
		}

		#region ITitle Members

		public string Title
		{
			get
			{
				// Each mode reads the title of the matching field.
				switch (Mode)
				{
					case HolderMode.TestSuitHolder:
						return TestUnit.Title;
					case HolderMode.TestCaseHolder:
						return TestCase.Title;
					case HolderMode.TestCaseVariantHolder:
						return TestCaseVariant.Title;
					default:
						// Reached only for a mode value outside the three declared members.
						throw new ArgumentOutOfRangeException();
				}
			}
			// Titles are read-only through the holder; assigning throws NotSupportedException.
			set { throw new NotSupportedException(); }
		}

		public string TitleIntelligent
		{
			get
			{
				switch (Mode)
				{
					case HolderMode.TestSuitHolder:
						return TestUnit.TitleIntelligent;
					case HolderMode.TestCaseHolder:
						return TestCase.TitleIntelligent;
					case HolderMode.TestCaseVariantHolder:
						return TestCaseVariant.TitleIntelligent;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		#endregion

		public override String ToString()
		{
			return TitleIntelligent;
		}
	}
}
