using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using CoreData = Ralvenor.VoyagerLibrary.Core.Data.Properties.Resources;
using CoreDataAbstract = Ralvenor.VoyagerLibrary.Core.Data.Abstract;

namespace Ralvenor.VoyagerLibrary.Core.Data.Base
{
	/// <summary>
	/// Represents a collection of parameters relevant to a AdoNet command.
	/// </summary>
	public abstract class AdoNetBaseParameterCollection<TP>
		: CoreDataAbstract.IAdoNetParameterCollection,
		IList,
		ICollection,
		IEnumerable,
		IList<TP>,
		ICollection<TP>,
		IEnumerable<TP>
		where TP: DbParameter, new()
	{
		private readonly List<TP> _parameterList = new List<TP>();

		protected AdoNetBaseParameterCollection()
		{
			// empty
		}
		protected AdoNetBaseParameterCollection(params DbParameter[] parameters)
		{
			foreach (DbParameter p in parameters)
			{
				// Each entry goes through Add(object), so a null entry or one that is not a TP
				// throws and stops construction part way.
				this.Add(p);
			}
		}

		#region Default ICollection Implementation (IList, IEnumerator, IEnumerable)
		public bool IsSynchronized
		{
			get
			{
				return ((System.Collections.IList)_parameterList).IsSynchronized;
			}
		}

		public int Count
		{
			get
			{
				return _parameterList.Count;
			}
		}

		public void CopyTo(System.Array array, int index)
		{
			((System.Collections.IList)_parameterList).CopyTo(array, index);
		}

		public object SyncRoot
		{
			get
			{
				return ((System.Collections.IList)_parameterList).SyncRoot;
			}
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return ((System.Collections.IList)_parameterList).GetEnumerator();
		}

		#endregion

		#region Default IList Implementation (IList, IEnumerator, IEnumerable)
		public bool IsReadOnly
		{
			get
			{
				return ((System.Collections.IList)_parameterList).IsReadOnly;
			}
		}

		public object this[int index]
		{
			get
			{
				return (object)_parameterList[index];
			}
			set
			{
				// A value that is not a TP is refused here, as Add(object) refuses it.
				if ( value != null && !(value is TP) ) throw new ArgumentException(CoreData.Str_RalvenorLib_Core_Data_AdoNetBaseHelper_01, "value");
				_parameterList[index] = value as TP;
			}
		}

		public void RemoveAt(int index)
		{
			_parameterList.RemoveAt(index);
		}

		public void Insert(int index, object value)
		{
			((System.Collections.IList)_parameterList).Insert(index, value);
		}

		public void Remove(object value)
		{
			((System.Collections.IList)_parameterList).Remove(value);
		}

		public bool Contains(object value)
		{
			return ((System.Collections.IList)_parameterList).Contains(value);
		}

		public void Clear()
		{
			_parameterList.Clear();
		}

		public int IndexOf(object value)
		{
			return ((System.Collections.IList)_parameterList).IndexOf(value);
		}

		public int Add(object value)
		{
			if ( value == null ) throw new ArgumentNullException("value");
			// Only TP instances are accepted, so a parameter of another provider's DbParameter
			// type is refused even though the params constructor takes DbParameter.
			if ( !(value is TP) ) throw new ArgumentException(CoreData.Str_RalvenorLib_Core_Data_AdoNetBaseHelper_01, "value");
			return ((System.Collections.IList)_parameterList).Add(value);
		}

		public bool IsFixedSize
		{
			get
			{
				return ((System.Collections.IList)_parameterList).IsFixedSize;
			}
		}
		#endregion


		void ICollection<TP>.Add(TP item)
		{
			// This path skips the null check that Add(TP) makes, so a null item can enter the list
			// through ICollection<TP>.
			_parameterList.Add(item);
		}
		public bool Contains(TP item)
		{
			return _parameterList.Contains(item);
		}
		public void CopyTo(TP[] array, int arrayIndex)
		{
			_parameterList.CopyTo(array, arrayIndex);
		}
		public bool Remove(TP item)
		{
			return _parameterList.Remove(item);
		}
		IEnumerator<TP> IEnumerable<TP>.GetEnumerator()
		{
			return _parameterList.GetEnumerator();
		}
		public int IndexOf(TP item)
		{
			return _parameterList.IndexOf(item);
		}
		public void Insert(int index, TP item)
		{
			_parameterList.Insert(index, item);
		}
		TP IList<TP>.this[int index]
		{
			get
			{
				return _parameterList[index];
			}
			set
			{
				_parameterList[index] = value;
			}
		}
		public int Add(TP value)
		{
			if ( value == null ) throw new ArgumentNullException("value");
			return ((System.Collections.IList)_parameterList).Add(value);
		}

		#region NullBehaviour related static methods
		public static object ApplyNullBehaviourToValue(object value, NullBehaviour nullBehaviour)
		{
			// we can skip all this nonsense if they don't want any null conversion behaviour
			if ( nullBehaviour == NullBehaviour.NoConversion )
				return value;

			// run through the following tests
			switch ( value )
			{
				// if the value is a string
				case string _:
					// if they want to convert to DBNull in this case, we will do it
					if (((string)value).Length <= 0)
						return ( nullBehaviour == NullBehaviour.ConvertEmptyStringToDBNull )
							? DBNull.Value
							: value;
					// A non-empty string leaves the switch and is returned unchanged below.
					break;
				// if the value is a DateTime with DateTime.MinValue value
				case DateTime _:
					// DateTime.MinValue is the smallest DateTime, so this test is true only for
					// that exact value.
					if (((DateTime)value) <= DateTime.MinValue)
						return ( nullBehaviour == NullBehaviour.ConvertDateTimeMinValueToDBNull )
							? DBNull.Value
							: value;
					break;
				// if the value is a guid with Guid.Empty value
				case Guid _:
					if (((Guid)value) == Guid.Empty)
						return ( nullBehaviour == NullBehaviour.ConvertEmptyGuidToDBNull )
							? DBNull.Value
							: value;
					break;
				// if the value is an integer and is equal to zero
				case short _:
				case int _:
				case long _:
					// Widening to long lets one comparison cover short, int and long; other
					// numeric types such as byte or decimal fall through unchanged.
					if (0 == Convert.ToInt64(value))
						return ( nullBehaviour == NullBehaviour.ConvertZeroIntToDBNull )
							? DBNull.Value
							: value;
					break;
				// if the value itself is null
				case null:
					switch (nullBehaviour)
					{
						case NullBehaviour.ConvertNullToDBNull:
						// An empty-string rule also turns a missing value into DBNull, so null and
						// "" are stored alike.
						case NullBehaviour.ConvertEmptyStringToDBNull:
							return DBNull.Value;
						// Here a missing value becomes an empty string, not DBNull.
						case NullBehaviour.ConvertNullToEmptyString:
							return string.Empty;
						// Every other rule leaves a null as plain null.
						default:
							return null;
					}
			}

			// if a test above did not pass, return the same value unchanged
			return value;
		}
		#endregion
	}
}
