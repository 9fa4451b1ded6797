/*
 * Shows a one-time Yes/No prompt for each ShowItem value. Every call raises a persisted counter
 * for that item, and only the call that brings it to 1 shows the dialog. Answering Yes runs an
 * online command on the host for that item.
 */
using System.Windows.Forms;

using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;

using ExtendedControlsLibrary.Specialized.MessageBox;

using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Properties;

namespace SybeNix.Main.App
{
	internal static class FirstShowItemsCountController
	{
		private const string Prefix = "FirstShowItems";
		private const int DefaultCount = 0;
		private const int FirstCount = 1;
		private static int IncrementGetCount(ShowItem showItem)
		{
			// With nothing stored, the value falls back to DefaultCount (0), so the first call
			// saves and returns 1.
			int count = ConvertHelper.ToInt32(PersistanceHelper.RestoreValue(makeKey(showItem)), DefaultCount);
			count++;
			PersistanceHelper.SaveValue(makeKey(showItem), count);
			return count;
		}

		private static string makeKey(ShowItem value)
		{
			return $"{Prefix}-{value}";
		}

		public static void CheckShowMessage(MainHost host, IWin32Window owner, ShowItem showItem)
		{
			int count = IncrementGetCount(showItem);
			// The counter is saved before the dialog, so answering No still counts as shown, and
			// later calls skip it.
			if (count == 1)
			{
				DialogResult dr = MyMessageBox.Show(
					new MyMessageBoxInformation
					{
						Owner = owner,
						Text = StringHelper.GetEnumDescription(showItem, true),
						Caption = AppVersionInfo.AppName,
						Buttons = MessageBoxButtons.YesNo,
						Icon = MessageBoxIcon.Question,
						DefaultButton = MessageBoxDefaultButton.Button1
					}
					.SetButtonText(DialogResult.Yes, Resources.SR_Read)
					.SetButtonText(DialogResult.No, Resources.SR_NoThanks)
					);

				if (dr == DialogResult.Yes)
				{
					// For an item whose text is X, this sends "CmdShowItemX".
					host.ExecuteOnlineCommand("Cmd" + "ShowItem" + showItem);
				}
			}
		}
	}
}
