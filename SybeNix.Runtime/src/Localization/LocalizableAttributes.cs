/*
 * Provides Category, Description and DisplayName attributes whose constructor text serves as a
 * resource key that is looked up at run time. Each attribute keeps the type of a resource class
 * and uses reflection to read that class's static ResourceManager and Culture properties. When
 * Culture yields null, the current UI culture is used instead. If there is no ResourceManager, or
 * the lookup gives null or only whitespace, the key text itself is shown. The description and
 * display-name attributes replace their stored text on the first read and do not look it up again.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;

#nullable disable
namespace SybeNix.Runtime.Code.Localization;

[AttributeUsage(AttributeTargets.All, Inherited = true, AllowMultiple = true)]
public sealed class LocalizableCategoryAttribute : CategoryAttribute
{
    private Type _resourcesType;

    // パブリック コンストラクタ
    public LocalizableCategoryAttribute(string category,
                                        Type resourcesType)
        : base(category)
    {
        _resourcesType = resourcesType;
    }

    // リソースマネージャで再ローカリゼーション
    // カテゴリ
    internal string GetLocString()
    {
        // Passes the current Category text through the same lookup as GetLocalizedString and
        // returns the result without storing it.
        return this.GetLocalizedString(this.Category);
    }

    // プロパティの Category (カテゴリ) 属性値
    protected override string GetLocalizedString(
        string value)
    {
        // リソースマネージャとカルチャ設定を取得
        System.Resources.ResourceManager rm =
        _resourcesType.InvokeMember(
                "ResourceManager",
                BindingFlags.Static |
                    BindingFlags.Public |
                    BindingFlags.NonPublic |
                    BindingFlags.GetProperty,
                null,
                null,
                new object[] { }) as System.Resources.ResourceManager;

        // Both reads use InvokeMember with GetProperty on static members, so the resources type
        // must expose properties with exactly these names; if one is absent, InvokeMember throws
        // rather than returning null.
        System.Globalization.CultureInfo ci =
        _resourcesType.InvokeMember(
                "Culture",
                BindingFlags.Static |
                    BindingFlags.Public |
                    BindingFlags.NonPublic |
                    BindingFlags.GetProperty,
                null,
                null,
                new object[] { }) as System.Globalization.CultureInfo ??
                System.Globalization.CultureInfo.CurrentUICulture;

        // With no resource manager the key passes through unchanged, so a category of 'Connection'
        // is shown as 'Connection'.
        if (rm == null)
        {
            return value;
        }

        // ローカライズした文字列を返す
        string locCategory = rm.GetString(value, ci);
        // A missing or blank resource entry also falls back to the key, so a whitespace-only
        // translation is never shown in its place.
        if ((locCategory != null) &&
            (locCategory.Trim().Length > 0))
        {
            return locCategory;
        }
        else
        {
            return value;
        }
    }
}

[AttributeUsage(AttributeTargets.All, Inherited = true, AllowMultiple = true)]
public sealed class LocalizableDescriptionAttribute : DescriptionAttribute
{
    private Type _resourcesType;
    /// <summary>
    /// Set on the first read of Description, so later reads skip the reflection and resource
    /// lookup.
    /// </summary>
    private bool _isLocalized; 

    // パブリック コンストラクタ
    public LocalizableDescriptionAttribute(string description,
                                           Type resourcesType)
        : base(description)
    {
        _resourcesType = resourcesType;
    }

    // プロパティの Description (説明) の属性値
    public override string Description
    {
        get
        {
            // 属性を複数回参照したときに再ローカリーゼーションはしない	
            if (!_isLocalized)
            {
	    	// リソースマネージャとカルチャ設定を取得
            	System.Resources.ResourceManager rm =
	            _resourcesType.InvokeMember(
        	            "ResourceManager",
                	    BindingFlags.Static |
                        	BindingFlags.Public |    
	                        BindingFlags.NonPublic |
        	                BindingFlags.GetProperty,
                	    null,
	                    null,
	                    new object[] { }) as System.Resources.ResourceManager;

	        System.Globalization.CultureInfo ci =
        	    _resourcesType.InvokeMember(
	                    "Culture",
	                    BindingFlags.Static |
        	                BindingFlags.Public |
	                        BindingFlags.NonPublic |
        	                BindingFlags.GetProperty,
                	    null,
 	                   null,
	                    new object[] { }) as System.Globalization.CultureInfo ??
        	            System.Globalization.CultureInfo.CurrentUICulture;
            	
		// ローカライズが行われた			
		_isLocalized = true;
            	
		// The flag is already set by this point, so a missing resource manager or entry is not
		// retried, and the original text is returned from then on.
		if (rm != null)
            	{
	        	    // ローカライズした文字列を返す
	   	    string locDescription = rm.GetString(DescriptionValue,ci);					
        	        if ((locDescription != null) &&
                	    (locDescription.Trim().Length > 0))
	                {
        	            // Overwrites the text stored in the base class, which is what every later
        	            // read returns, so the key itself is no longer kept.
        	            DescriptionValue = locDescription;
                	}
	        }
	}
	return DescriptionValue;
        }
    }
}

[AttributeUsage(AttributeTargets.All, Inherited = true, AllowMultiple = true)]
public sealed class LocalizableDisplayNameAttribute : DisplayNameAttribute
{
    private Type _resourcesType;
    private bool _isLocalized; 

    // パブリック コンストラクタ
    public LocalizableDisplayNameAttribute(string displayName,
                                           Type resourcesType)
        : base(displayName)
    {
        _resourcesType = resourcesType;
    }

    // プロパティの DisplayName (表示名) の属性値
    public override string DisplayName
    {
        get
        {
            // 属性を複数回参照したときに再ローカリーゼーションはしない	
            if (!_isLocalized)
            {
               	// リソースマネージャとカルチャ設定を取得
               	System.Resources.ResourceManager rm =
	            _resourcesType.InvokeMember(
        	            "ResourceManager",
        	            BindingFlags.Static |
        	                BindingFlags.Public | 
        	                BindingFlags.NonPublic |
        	                BindingFlags.GetProperty,
        	            null,
        	            null,
        	            new object[] { }) as System.Resources.ResourceManager;

	        System.Globalization.CultureInfo ci =
        	        _resourcesType.InvokeMember(
	                        "Culture",
        	                BindingFlags.Static |
        	                    BindingFlags.Public |
	                            BindingFlags.NonPublic |
        	                    BindingFlags.GetProperty,
	                    null,
	                    null,
	                    new object[] { }) as System.Globalization.CultureInfo ??
        	                System.Globalization.CultureInfo.CurrentUICulture;
        	
		// ローカライズが行われた			
		_isLocalized = true;
		
		// As in the description attribute, the flag is set before this check, so a failed lookup
		// is not repeated on later reads.
		if (rm != null)
            	{
	        	    // ローカライズした文字列を返す
	                string locDisplayName = rm.GetString(DisplayNameValue, ci);
        	        if ((locDisplayName != null) &&
                	    (locDisplayName.Trim().Length > 0))
	                {
        	            // Replaces DisplayNameValue, so later reads return the resource text for
        	            // the culture chosen above instead of the key passed to the constructor.
        	            DisplayNameValue = locDisplayName;
                	}
	        }
	}
	
        // Returns either the translated name or, when no usable entry was found, the original text
        // given to the constructor.
        return DisplayNameValue;
        }
    }
}
