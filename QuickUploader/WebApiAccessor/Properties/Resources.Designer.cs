namespace QuickUploader.WebApiAccessor.Properties
{
	/// <summary>
	/// A strongly-typed resource class, for looking up localized strings, etc.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	internal class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		internal Resources()
		{
		}

		/// <summary>
		/// Returns the cached ResourceManager instance used by this class.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					resourceMan = new global::System.Resources.ResourceManager("QuickUploader.WebApiAccessor.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}

		/// <summary>
		/// Overrides the current thread's CurrentUICulture property for all
		/// resource lookups using this strongly typed resource class.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		internal static string ErrorInvalidByteCount
		{
			get
			{
				return ResourceManager.GetString("ErrorInvalidByteCount", resourceCulture);
			}
		}

		internal static string ErrorInvalidChunkIndex
		{
			get
			{
				return ResourceManager.GetString("ErrorInvalidChunkIndex", resourceCulture);
			}
		}

		internal static string ErrorNoFilesOrFolderSpecified
		{
			get
			{
				return ResourceManager.GetString("ErrorNoFilesOrFolderSpecified", resourceCulture);
			}
		}

		internal static string ErrorResponseIsNull
		{
			get
			{
				return ResourceManager.GetString("ErrorResponseIsNull", resourceCulture);
			}
		}

		internal static string File0NotFound
		{
			get
			{
				return ResourceManager.GetString("File0NotFound", resourceCulture);
			}
		}

		internal static string ProgressAddPath
		{
			get
			{
				return ResourceManager.GetString("ProgressAddPath", resourceCulture);
			}
		}

		internal static string ProgressCompressing
		{
			get
			{
				return ResourceManager.GetString("ProgressCompressing", resourceCulture);
			}
		}

		internal static string ProgressFinishedCompressing
		{
			get
			{
				return ResourceManager.GetString("ProgressFinishedCompressing", resourceCulture);
			}
		}

		internal static string ProgressUpload1
		{
			get
			{
				return ResourceManager.GetString("ProgressUpload1", resourceCulture);
			}
		}

		internal static string ProgressUpload2
		{
			get
			{
				return ResourceManager.GetString("ProgressUpload2", resourceCulture);
			}
		}
	}
}
