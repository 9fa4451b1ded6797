/*
 * Holds one LDAP user's name, DN and e-mail values, which are set from within the assembly. It
 * builds display text from them and fetches parent groups lazily through the owning import
 * controller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Core.Common.IO;

namespace SybeNix.Runtime.Code.LdapServices;

[DebuggerDisplay("Name = {Name}, display name = {DisplayName}")]
public class LdapUserInfo
{
    private readonly LdapImportController _owner;
    private LdapGroupInfo[] _parentGroups;
    /// <summary>
    /// The default dictionary compares keys case-insensitively; a dictionary assigned later keeps
    /// its own comparer.
    /// </summary>
    public IReadOnlyDictionary<string, string[]> Attributes { get; internal set; } = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

    public LdapUserInfo(LdapImportController owner)
    {
        _owner = owner;
    }

    public string Rdn { get; internal set; }
    public string FullDN { get; internal set; }
    public string PartialDN { get; internal set; }
    public string Name { get; internal set; }
    public string RdnName { get; internal set; }
    public string FirstName { get; internal set; }
    public string LastName { get; internal set; }
    public string DisplayName { get; internal set; }
    public string EMail { get; internal set; }


    public string DisplayNameIntelligent
    {
        get
        {
            // Takes the first non-empty trimmed value in the order below. DisplayName '  ', Name
            // null, FirstName 'Ann' and LastName null give 'Ann', since 'Ann ' is trimmed. When
            // every value is empty, the result is empty or null.
            string result = DisplayName?.Trim();
            if (string.IsNullOrEmpty(result))
            {
                result = Name?.Trim();
            }
            if (string.IsNullOrEmpty(result))
            {
                result = (FirstName?.Trim() + " " + LastName?.Trim()).Trim();
            }
            if (string.IsNullOrEmpty(result))
            {
                result = EMail?.Trim();
            }
            if (string.IsNullOrEmpty(result))
            {
                result = RdnName?.Trim();
            }
            if (string.IsNullOrEmpty(result))
            {
                result = PartialDN?.Trim();
            }
            if (string.IsNullOrEmpty(result))
            {
                result = FullDN?.Trim();
            }
            if (string.IsNullOrEmpty(result))
            {
                result = Rdn?.Trim();
            }
            return result;
        }
    }


    public override string ToString()
    {
        // Unlike DisplayNameIntelligent, this uses untrimmed values and a shorter chain:
        // DisplayName, then EMail, then Name.
        string result = DisplayName;

        if (string.IsNullOrEmpty(result) || result.Trim().Length <= 0)
        {
            result = EMail;
            if (string.IsNullOrEmpty(result) || result.Trim().Length <= 0)
            {
                result = Name;
            }
        }
        else
        {
            result = DisplayName;
        }

        // Appends RdnName in parentheses unless the result is empty or equals it; in that case
        // RdnName alone is used. 'Ann Lee' with RdnName 'alee' gives 'Ann Lee (alee)'.
        if (!string.IsNullOrEmpty(RdnName))
        {
            if ((string.IsNullOrEmpty(result)) || (result == RdnName))
            {
                result = RdnName;
            }
            else
            {
                result += " (" + RdnName + ")";
            }
        }

        return result;
    }

    /// <summary>
    /// The first non-null result is cached, so later calls ignore their cancelable; a null result
    /// is fetched again on the next call.
    /// </summary>
    public LdapGroupInfo[] GetParentGroups(Cancelable cancelable) => _parentGroups ??= _owner.GetUserParentGroups(this, cancelable);
}
