// Stand-in for the vendor's skin settings: one fixed look, named like the default skin.
namespace DevExpress.LookAndFeel
{
	public class UserLookAndFeel
	{
		public static UserLookAndFeel Default { get; } = new UserLookAndFeel();
		public string SkinName { get; set; } = "Basic";
		public string ActiveSkinName => SkinName;
		public string ActiveSvgPaletteName { get; set; } = "";
		public event EventHandler StyleChanged;
		public void SetSkinStyle(string skinName) { SkinName = skinName; StyleChanged?.Invoke(this, EventArgs.Empty); }
	}
}
