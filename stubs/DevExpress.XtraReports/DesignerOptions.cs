// Stand-in for the vendor's end-user designer options: kept as set; the stand-in designer has no
// binding conversion or loading restrictions to apply them to.
namespace DevExpress.XtraReports.Configuration
{
	public enum RestrictionLevel { Disable, AllowMinimal, AllowAll }
	public enum PromptBoolean { Prompt, True, False }
	public enum DataBindingMode { Bindings, Expressions, ExpressionsAdvanced }

	public sealed class UserDesignerOptions
	{
		public RestrictionLevel ReportLoadingRestrictionLevel { get; set; }
		public PromptBoolean ConvertBindingsToExpressions { get; set; }
		public DataBindingMode DataBindingMode { get; set; } = DataBindingMode.Expressions;
	}

	public sealed partial class Settings
	{
		public UserDesignerOptions UserDesignerOptions { get; } = new();
	}
}
