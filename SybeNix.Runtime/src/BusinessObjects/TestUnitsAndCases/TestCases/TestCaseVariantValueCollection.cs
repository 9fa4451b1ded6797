/*
 * Two collections for comparing sets of test case variant values. TestCaseVariantValueCollection
 * holds the values of one variant and tests whether another collection holds the same values,
 * matched either on value and variant IDs or on value IDs alone.
 * TestCaseVariantValueCollectionCollection is a list of such collections. Its matching methods
 * answer whether any member matches a given collection, and a null argument matches only a null
 * member.
 */
#region Using directives

using System;
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.TestRuns;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessObjects.Projects;

#endregion

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases
{
	#region TestCaseVariantValueCollectionCollection

	public class TestCaseVariantValueCollectionCollection : List<TestCaseVariantValueCollection>
	{
		#region Constructors

		public TestCaseVariantValueCollectionCollection()
		{
		}

		public TestCaseVariantValueCollectionCollection(IEnumerable<TestCaseVariantValueCollection> collection)
		{
			if (collection != null)
			{
				AddRange(collection);

				if (Count > 1)
				{
					// Sorting happens only with two or more items and when the first item
					// implements either comparison interface. A null first item fails both tests,
					// so the list keeps its given order.
					if (this[0] is IComparable || this[0] is IComparable<TestCaseVariantValueCollection>)
					{
						Sort();
					}
				}
			}
		}

		#endregion

		#region Properties

		public bool ContainsNullItem
		{
			get
			{
				foreach (TestCaseVariantValueCollection testVariantValueCollection in this)
				{
					if (testVariantValueCollection == null)
					{
						return true;
					}
				}

				return false;
			}
		}

		#endregion

		#region Public Methods

		#region Compare

		/// <summary>
		/// With a null argument the answer is whether the list holds a null. Otherwise null members
		/// are skipped, and the first member with equal content returns true.
		/// </summary>
		public bool HasSameContent(TestCaseVariantValueCollection otherTestCaseVariantValues)
		{
			if (otherTestCaseVariantValues == null)
			{
				foreach (TestCaseVariantValueCollection testVariantValueCollection in this)
				{
					if (testVariantValueCollection == null)
					{
						return true;
					}
				}

				return false;
			}
			else
			{
				foreach (TestCaseVariantValueCollection testVariantValueCollection in this)
				{
					if (testVariantValueCollection != null && testVariantValueCollection.HasSameContent(otherTestCaseVariantValues))
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Same search as HasSameContent, but using the looser HasSameVariantContent match.
		/// </summary>
		public bool HasSameVariantContent(TestCaseVariantValueCollection otherTestCaseVariantValues)
		{
			if (otherTestCaseVariantValues == null)
			{
				foreach (TestCaseVariantValueCollection testVariantValueCollection in this)
				{
					if (testVariantValueCollection == null)
					{
						return true;
					}
				}

				return false;
			}
			else
			{
				foreach (TestCaseVariantValueCollection testVariantValueCollection in this)
				{
					if (testVariantValueCollection != null && testVariantValueCollection.HasSameVariantContent(otherTestCaseVariantValues))
					{
						return true;
					}
				}

				return false;
			}
		}

		#endregion

		#endregion
	}

	#endregion

	#region TestCaseVariantValueCollection

	/// <summary>
	/// A collection of test variant values.
	/// </summary>
	public class TestCaseVariantValueCollection : DBObjectCollectionBase<TestCaseVariantValue>
	{
		#region Constructors

		/// <summary>
		/// Creates a new test variant value collection instance.
		/// </summary>
		public TestCaseVariantValueCollection()
		{
		}

		/// <summary>
		/// Creates a new test variant value collection instance.
		/// </summary>
		/// <param name="collection">The collection to initialize the instance with.</param>
		public TestCaseVariantValueCollection(IEnumerable<TestCaseVariantValue> collection)
			: base(collection)
		{
			// The constructors that take items sort them after copying; the others start empty.
			Sort();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TestCaseVariantValueCollection"/> class.
		/// </summary>
		/// <param name="testCaseVariant">The test case variant.</param>
		public TestCaseVariantValueCollection(TestCaseVariant testCaseVariant)
		{
			TestCaseVariant = testCaseVariant;
		}

		/// <summary>
		/// Creates a new test variant value collection instance.
		/// </summary>
		/// <param name="testCaseVariant">The test case variant.</param>
		/// <param name="collection">The collection to initialize the instance with.</param>
		public TestCaseVariantValueCollection(TestCaseVariant testCaseVariant, IEnumerable<TestCaseVariantValue> collection)
			: base(collection)
		{
			TestCaseVariant = testCaseVariant;
			Sort();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the test case variant.
		/// </summary>
		public TestCaseVariant TestCaseVariant { get; set; }

		#endregion

		#region Public Methods

		#region Compare

		/// <summary>
		/// A null other matches only when this collection holds a null value. Otherwise the counts
		/// must agree, and each value here must find a partner in other with equal
		/// TestVariantValueID and TestCaseVariantID. The search runs one way, so with equal counts
		/// {A, A} against {A, B} returns true.
		/// </summary>
		public bool HasSameContent(TestCaseVariantValueCollection otherTestCaseVariantValues)
		{
			if (otherTestCaseVariantValues == null)
			{
				foreach (TestCaseVariantValue testCaseVariantValue in this)
				{
					if (testCaseVariantValue == null)
					{
						return true;
					}
				}
				return false;
			}

			if (Count == 0 && otherTestCaseVariantValues.Count ==0 )
			{
				return true;
			}

			if (Count != otherTestCaseVariantValues.Count)
			{
				return false;
			}

			foreach (var testCaseVariantValue in this)
			{
				var pv = testCaseVariantValue;
				if (otherTestCaseVariantValues.Find(
					delegate(TestCaseVariantValue v)
					{ return v.TestVariantValueID == pv.TestVariantValueID && v.TestCaseVariantID == pv.TestCaseVariantID; })
					== 
					null)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Like HasSameContent, but compares only TestVariantValueID. Values from different
		/// variants with the same value IDs therefore count as equal.
		/// </summary>
		public bool HasSameVariantContent(TestCaseVariantValueCollection otherTestCaseVariantValues)
		{
			if (otherTestCaseVariantValues == null)
			{
				foreach (TestCaseVariantValue testCaseVariantValue in this)
				{
					if (testCaseVariantValue == null)
					{
						return true;
					}
				}
				return false;
			}

			if (Count == 0 && otherTestCaseVariantValues.Count == 0)
			{
				return true;
			}

			if (Count != otherTestCaseVariantValues.Count)
			{
				return false;
			}

			foreach (var testCaseVariantValue in this)
			{
				var pv = testCaseVariantValue;
				if (otherTestCaseVariantValues.Find(
					delegate(TestCaseVariantValue v)
					{ return v.TestVariantValueID == pv.TestVariantValueID; })
					==
					null)
				{
					return false;
				}
			}

			return true;
		}

		#endregion
		
		#endregion
	}

	#endregion
}
