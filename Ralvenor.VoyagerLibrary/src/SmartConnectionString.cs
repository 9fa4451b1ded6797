/*
 * Wraps a connection string and an optional provider name as a value that is ordered, compared for
 * equality and hashed by the ordinal text of the connection string alone, so the provider name
 * never affects equality. Cloning goes through the copy constructor. The static helpers treat a
 * null instance and one whose connection string is null or empty alike.
 */
using System;
using System.Configuration;
using Ralvenor.VoyagerLibrary.Core.Data.Common;

namespace Ralvenor.VoyagerLibrary.Core.Data
{
    public class SmartConnectionString : ICloneable, IComparable, IComparable<SmartConnectionString>, IEquatable<SmartConnectionString>
    {
        public SmartConnectionString()
        {
            // do nothing
        }

        public SmartConnectionString(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public SmartConnectionString(string connectionString, string providerName)
        {
            ConnectionString = connectionString;
            ProviderName = providerName;
        }

        public SmartConnectionString(ConnectionStringSettings connectionStringSettings)
        {
            ConnectionString = connectionStringSettings.ConnectionString;
            ProviderName = connectionStringSettings.ProviderName;
        }

        /// <summary>
        /// A null or empty source leaves both properties null, so copying an instance with an empty
        /// string and provider "X" yields a null provider, not "X".
        /// </summary>
        public SmartConnectionString(SmartConnectionString other)
        {
            if(other != null && !IsNullOrEmpty(other))
            {
                ConnectionString = other.ConnectionString;
                ProviderName = other.ProviderName;
            }
        }

        /// <summary>
        /// Whitespace counts as non-empty, so "  " is not empty.
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(ConnectionString);

        public string ConnectionString { get; set; }
        public string ProviderName { get; set; }

        /// <summary>
        /// A new info object is built on every read, from this instance as it stands at that
        /// moment.
        /// </summary>
        public ConnectionStringInfo Info => new ConnectionStringInfo(this);

        #region ICloneable Members

        public object Clone()
        {
            return new SmartConnectionString(this);
        }
        #endregion

        #region IComparable Members
        /// <inheritdoc/>
        public int CompareTo(object obj)
        {
            // Any argument that is not a SmartConnectionString becomes null. Since string.Compare
            // orders null before any string, the result is positive unless this connection string
            // is also null, in which case it is 0.
            return CompareTo(obj as SmartConnectionString);
        }

        #endregion

        #region IComparable<SmartConnectionString> Members
        /// <inheritdoc/>
        public int CompareTo(SmartConnectionString? other)
        {
            // The comparison is ordinal and case-sensitive, so "Server=A" and "server=a" are
            // unequal.
            return string.Compare(ConnectionString, other?.ConnectionString, StringComparison.Ordinal);
        }

        #endregion

        #region IEquatable<SmartConnectionString> Members
        /// <inheritdoc/>
        public bool Equals(SmartConnectionString? other)
        {
            // The null guard is needed because CompareTo(null) returns 0 when this instance's own
            // connection string is null.
            return other != null && CompareTo(other) == 0;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// IsNullOrEmpty determines if a connectionString is null or has an empty value
        /// </summary>
        /// <param name="connectionString">The connectionString object to validate</param>
        /// <returns>
        /// 	<c>true</c> if null or empty; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsNullOrEmpty(SmartConnectionString connectionString)
        {
            return connectionString == null || connectionString.IsEmpty;
        }

        public static SmartConnectionString ReplaceConnectionStringTilde(SmartConnectionString connectionString)
        {
            if (IsNullOrEmpty(connectionString))
            {
                // A null or empty input is returned as the same reference, not a copy.
                return connectionString;
            }
            else
            {
                // The input is known to be non-null here, and the copy holds both the connection
                // string and the provider name.
                var clonedCS = connectionString?.Clone() as SmartConnectionString;

                return clonedCS;
            }
        }

        #endregion

        #region Object Overrides
        public override string ToString()
        {
            // Never returns null, which keeps string concatenation and formatting of an unset
            // instance safe.
            return ConnectionString ?? string.Empty;
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as SmartConnectionString);
        }

        public override int GetHashCode()
        {
            // Strings hash by content, so instances equal by ordinal comparison share a
            // hash. A null connection string hashes to zero.
            return ConnectionString?.GetHashCode() ?? 0;
        }
        #endregion
    }
}
