/*
 * Holds the connection settings, bind credentials, search paths and attribute-name mapping that
 * LDAP lookup code reads, as one mutable abstract settings object. Most members are plain
 * auto-properties. The two Combined DN properties build search bases from the base DN and an
 * optional extra DN part, and they do this again on every read, so they follow the current values.
 * The bind password is stored only in encrypted form and is decrypted through StringHelper each
 * time it is read. CopyFrom assigns every property declared here from another instance, and the
 * password takes the same decrypt-then-encrypt path.
 */
using System;
using System.DirectoryServices;
using System.Security.Cryptography;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;

#nullable disable
namespace SybeNix.Runtime.Code.LdapServices;

/// <summary>
/// Anything the constructor does not set keeps the language default: false for the other flags, 0
/// for LdapPort and PagedResultsSize, null for strings, and the zero value of each enum.
/// </summary>
public abstract class BaseLdapConfiguration
{
    /// <summary>
    /// Backing store for LdapPassword, written only by its setter, so it holds whatever
    /// StringHelper.EncryptString returned for the last value assigned.
    /// </summary>
    private string m_LdapEncryptedPassword;

    // 既定値を正常に初期化する
    protected BaseLdapConfiguration()
    {
        // ユーザの認証の間に LDAP を呼び出し保存する
        this.AllowForCaching = true;

        // 新しいユーザに ON で、is_active を設定する
        this.DefaultForNewUserIsActive = true;
    }

    #region プロパティ - LDAP

    // LDAP のディレクトリにあるサーバ (ホスト)
    public string LdapServer
    {
        get;
        set;
    }

    // LDAP のポート (一般に 389、SSL の場合は 636)
    public int LdapPort
    {
        get;
        set;
    }

    // LDAPのユーザベースDN
    public string LdapBaseDN
    {
        get;
        set;
    }

    // ベース DN の前に付加する追加のグループ DN。
    // 例、'ou=mygroups'。
    public string LdapAdditionalGroupDN
    {
        get;
        set;
    }

    // 上の LdapAdditionalGroupDN に似て
    // LDAP サーバに格納されるユーザーの基本識別名 ( DN ) の追加部分。
    // ベース DN の前に付加され、より深い検索パスを取ることができます。
    // ( 例: 'ou=myusr' )。
    public string LdapAdditionalUserDN
    {
        get;
        set;
    }

    // LDAPのユーザ基本DNを組み合わせ、完成させる意味LdapUserDN
    // 追加した場合、それが使用するベースDNとそれとなる
    // ユーザー'LdapAdditionalUserDN'
    public string CombinedLdapUserDN
    {
        get
        {
            // The extra user DN goes in front because an LDAP DN is written leaf-first. For
            // example, 'ou=myusr, ' with a base of 'dc=corp,dc=local' trims to 'ou=myusr' and
            // joins to 'ou=myusr,dc=corp,dc=local'. With an empty base the join leaves a trailing
            // comma, which the outer Trim removes.
            if (!String.IsNullOrEmpty(LdapAdditionalUserDN))
            {
                return
                     (LdapAdditionalUserDN.TrimEnd(',', ' ')
                        + "," +
                     LdapBaseDN.TrimStart(',', ' '))
                      .Trim(' ', ',');
            }
            else
            {
                // Reached when the extra part is null or empty, so the base DN comes back exactly
                // as stored, with no trimming.
                return LdapBaseDN;
            }
        }
    }

    // LDAP用のグループ基本DNを組み合わせ、完成させる意味LDAPグループDN
    // 追加した場合、それが使用するベースDNとそれとなる
    // ユーザー'LdapAdditionalGroupDN'
    public string CombinedLdapGroupDN
    {
        get
        {
            // The join is the same as for CombinedLdapUserDN, except that a null LdapBaseDN counts
            // as empty here, so 'ou=mygroups' with no base yields just 'ou=mygroups'.
            if (!String.IsNullOrEmpty(LdapAdditionalGroupDN))
            {
                // Removes commas and spaces at the join and at both ends, e.g.
                // "ou=g," with "dc=x" gives "ou=g,dc=x".
                return (LdapAdditionalGroupDN.TrimEnd(',', ' ')
                        + "," +
                        (LdapBaseDN ?? String.Empty).TrimStart(',', ' '))
                        .Trim(' ', ',');
            }
            else
            {
                return LdapBaseDN;
            }
        }
    }

    // LDAP サーバにバインドするユーザー名。
    // 匿名バインドの場合は通常は空。
    // LDAPユーザ名: 'username@any-domain'または'any-domain\username'
    //  LdapAuthenticationType に依存
    public string LdapUserName
    {
        get;
        set;
    }

    // LDAP サーバにバインドするユーザーのパスワード。
    // 匿名バインドの場合は通常は空。
    public string LdapPassword
    {
        get
        {
            try
            {
                // Null or empty storage is returned as is and DecryptString is not called.
                return String.IsNullOrEmpty(m_LdapEncryptedPassword)
                            ? m_LdapEncryptedPassword
                            : StringHelper.DecryptString(m_LdapEncryptedPassword, false);
            }
            catch (CryptographicException ex)
            {
                // If decryption throws CryptographicException, the read does not fail: a warning
                // is logged and the stored, still-encrypted text is returned.
                LogCentral.Current.LogWarn("Ignoring CryptographicException while decrypting LDAP password.", ex);
                return m_LdapEncryptedPassword;
            }
        }
        set
        {
            // Every assignment encrypts the given value, including the one made by CopyFrom, so
            // the getter returns the decrypted text rather than the stored form.
            m_LdapEncryptedPassword = StringHelper.EncryptString(value);
        }
    }

    // LDAP ページング検索結果サポート
    public bool UsePagedResults
    {
        get;
        set;
    }

    // 1 ページのレコードの数。
    public int PagedResultsSize
    {
        get;
        set;
    }

    //  LDAP ユーザーはローカルの SQL ユーザー テーブルにコピーされます
    // ( 例: 初めてログインしたとき )。このパラメータでは、
    // 新規ユーザーのデフォルトの is_active 値を指定できます。
    public bool DefaultForNewUserIsActive
    {
        get;
        set;
    }

    // LDAP ユーザーはローカルの SQL ユーザー テーブルにコピーされます
    // ( 例: 初めてログインしたとき )。このパラメーターでは、
    // 新しいユーザーのデフォルトの AllowImplicitWindowsUserLogin 値を指定できます。
    public bool DefaultForNewUserAllowImplicitWindowsUserLogin
    {
        get;
        set;
    }

    // LDAP ヒットとローカル SQL キャッシング戦略を制御します。
    // 「キャッシュ経由で LDAP を使用する」場合、LDAP ユーザーはローカルの SQL ユーザー テーブルにキャッシュされます。
    // 「直接 LDAP」ソリューションでは、LDAP ユーザー データベースに毎回ヒットします。
    public bool AllowForCaching
    {
        get;
        set;
    }

    // AD 代理認証を使用する
    public bool UseADImpersonation
    {
        get;
        set;
    }

    // AD 代理認証に必要なドメイン名
    public string ADImpersonationDomain
    {
        get;
        set;
    }

    // AD 代理認証で未知のユーザーのログインを許可する
    public bool ADAllowUnknownUsersToLogin
    {
        get;
        set;
    }

    // LDAP の認証の種類
    public AuthenticationTypes AuthenticationType
    {
        // A flags value from System.DirectoryServices, so several binding options can be combined
        // in it.
        get;
        set;
    }

    #endregion

    #region プロパティ - LDAP のオブジェクトとプロパティの名前

    // LDAP サーバーのディレクトリの種類
    public DirectoryType DirectoryType
    {
        get;
        set;
    }

    // ユーザーのオブジェクトクラス (例: 'person')<br/>
    // またはオブジェクトクラスフィルター:<br/>
    // 例: '(&(objectCategory=person)(objectClass=user))'
    public string UserObjectClass
    {
        get;
        set;
    }

    // 特定の属性を使用して'UserObjectClass'に基づいてデータを制限する。<br/>
    // 例: <br/>
    // 'UserObjectFilter = (!userAccountControl:1.2.840.113556.1.4.803:=2)'
    public string UserObjectFilter
    {
        get;
        set;
    }

    // ユーザーオブジェクトのログイン名属性名<br/>
    // 例: 'CN'、'sAMAccountName'、'UID'、'userPrincipalName'
    public string UserNameAttribute
    {
        get;
        set;
    }

    // ユーザーオブジェクトの RDN 属性名<br/>
    // 例: 'CN'
    public string UserNameRdnAttribute
    {
        get;
        set;
    }

    public string UserFirstNameAttribute
    {
        get;
        set;
    }

    public string UserLastNameAttribute
    {
        get;
        set;
    }

    public string UserDisplayNameAttribute
    {
        get;
        set;
    }

    public string UserEMailAttribute
    {
        get;
        set;
    }

    public string UserPasswordAttribute
    {
        get;
        set;
    }

    public string GroupObjectClass
    {
        get;
        set;
    }

    public string GroupObjectFilter
    {
        get;
        set;
    }

    public string GroupNameAttribute
    {
        get;
        set;
    }

    public string GroupDescriptionAttribute
    {
        get;
        set;
    }

    public string GroupMembersAttribute
    {
        get;
        set;
    }

    public string UserMembershipAttribute
    {
        get;
        set;
    }

    // LDAP ディレクトリ内のメンバーシップ情報の検索方法
    // - グループのメンバー属性でユーザーのメンバーシップを見つける
    // - ユーザー ブラケット内のユーザー グループ所属を見つける
    public UserMembershipLookupKind UserMembershipLookupKind
    {
        get;
        set;
    }

    #endregion

    #region CopyFrom

    // 渡された構成から値をコピーする
    public void CopyFrom(BaseLdapConfiguration other)
    {
        // Copies property by property, so other must not be null. The Combined DN properties need
        // no copying because they are computed from the copied parts. Members declared in derived
        // classes are not copied here.
        AllowForCaching = other.AllowForCaching;
        AuthenticationType = other.AuthenticationType;
        DirectoryType = other.DirectoryType;
        LdapServer = other.LdapServer;
        LdapPort = other.LdapPort;
        LdapBaseDN = other.LdapBaseDN;
        LdapAdditionalGroupDN = other.LdapAdditionalGroupDN;
        LdapAdditionalUserDN = other.LdapAdditionalUserDN;
        LdapUserName = other.LdapUserName;
        // The getter decrypts the source password and this setter encrypts it again, so the value
        // travels as plain text instead of the encrypted field being shared directly.
        LdapPassword = other.LdapPassword;
        UsePagedResults = other.UsePagedResults;
        PagedResultsSize = other.PagedResultsSize;
        DefaultForNewUserIsActive = other.DefaultForNewUserIsActive;
        DefaultForNewUserAllowImplicitWindowsUserLogin = other.DefaultForNewUserAllowImplicitWindowsUserLogin;
        UserObjectClass = other.UserObjectClass;
        UserObjectFilter = other.UserObjectFilter;
        UserNameAttribute = other.UserNameAttribute;
        UserNameRdnAttribute = other.UserNameRdnAttribute;
        UserFirstNameAttribute = other.UserFirstNameAttribute;
        UserLastNameAttribute = other.UserLastNameAttribute;
        UserDisplayNameAttribute = other.UserDisplayNameAttribute;
        UserEMailAttribute = other.UserEMailAttribute;
        UserPasswordAttribute = other.UserPasswordAttribute;
        GroupObjectClass = other.GroupObjectClass;
        GroupObjectFilter = other.GroupObjectFilter;
        GroupNameAttribute = other.GroupNameAttribute;
        GroupDescriptionAttribute = other.GroupDescriptionAttribute;
        GroupMembersAttribute = other.GroupMembersAttribute;
        UserMembershipAttribute = other.UserMembershipAttribute;
        UserMembershipLookupKind = other.UserMembershipLookupKind;
        UseADImpersonation = other.UseADImpersonation;
        ADImpersonationDomain = other.ADImpersonationDomain;
        ADAllowUnknownUsersToLogin = other.ADAllowUnknownUsersToLogin;
    }

    #endregion
}
