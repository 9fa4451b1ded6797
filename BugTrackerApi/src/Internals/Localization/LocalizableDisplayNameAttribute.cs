using System;
using System.Resources;
using System.Reflection;
using System.ComponentModel;
using System.Globalization;

namespace BugTrackerApi.Internals.Localization
{
    /// <summary>
    /// Provides a localizable version of the <see cref="System.ComponentModel.DisplayNameAttribute"/>
    /// </summary>
    [AttributeUsage( AttributeTargets.All, Inherited = true, AllowMultiple = true )]
    public sealed class LocalizableDisplayNameAttribute : DisplayNameAttribute
    {
        /// <summary>
        /// Holds the resource class whose static ResourceManager and Culture properties are read by
        /// reflection; DisplayNameValue from the base class serves as the resource key.
        /// </summary>
        private readonly Type _resourcesType;
        private bool _isLocalized;

        /// <summary>
        /// Constructs the LocalizableDescriptionAttribute
        /// </summary>
        /// <param name="displayName">the text for the The application display name.</param>
        /// <param name="resourcesType">the type which resources we should load</param>
        public LocalizableDisplayNameAttribute( string displayName, Type resourcesType )
            : base( displayName )
        {
            _resourcesType = resourcesType;
        }

        /// <summary>
        /// Gets the DisplayName for the property, event or public void method that this 
        /// DisplayNameAttribute is bound to.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // Lookup runs once per instance; after that DisplayNameValue holds either the
                // localized text or the original key.
                if( !_isLocalized )
                {
                    var resourceManager = _resourcesType.InvokeMember( "ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty, null, null, new object[ 0 ] ) as ResourceManager;
                    // A missing or null Culture property falls back to the current UI culture.
                    var culture = _resourcesType.InvokeMember( "Culture", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty, null, null, new object[ 0 ] ) as CultureInfo ?? CultureInfo.CurrentUICulture;

                    // Set before the lookup so a missing resource manager or resource is not
                    // retried on every read.
                    _isLocalized = true;

                    // The localization is only done when a valid (not empty) text is found.

                    if( resourceManager != null )
                    {
                        string localizedDisplayName = resourceManager.GetString( DisplayNameValue, culture );

                        // Blank or whitespace-only resources are ignored, so the key stays as the
                        // displayed name.
                        if( !String.IsNullOrEmpty( localizedDisplayName ) && localizedDisplayName.Trim().Length > 0 )
                        {
                            DisplayNameValue = localizedDisplayName;
                        }
                    }
                }

                return DisplayNameValue;
            }
        }
    }
}
