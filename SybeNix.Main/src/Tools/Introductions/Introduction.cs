/*
 * Offers each known introduction once per stored flag. CheckAskShowIntroduction reads a persisted
 * flag keyed by the introduction's Unique value, sets it before showing a Yes/No prompt over the
 * main form, and runs an online command named after that value when the user picks Yes. ResetAll
 * removes every flag with the same key prefix, so all introductions can be offered again.
 * KnownIntroductions holds the instances that callers pass in.
 */
using System.Linq;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using ExtendedControlsLibrary.Specialized.MessageBox;
using ZetaShortPaths;
using SybeNix.Main.AppHost;
using SybeNix.AppVersion;

namespace SybeNix.Main.Tools.Introductions
{
    internal sealed class Introduction
    {
        public string Text { get; set; }
        public string Unique { get; set; }
    }

    internal static class IntroductionController
    {
        public static void CheckAskShowIntroduction(Introduction introduction)
        {
            // This prefix must stay identical to the one ResetAll filters on, or reset will no
            // longer clear these flags.
            string ident = "IntroductionController.DidShow." + introduction.Unique;

            if (!ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue(ident)))
            {
                // The flag is saved before the prompt, so answering No, or closing the prompt,
                // still stops it from appearing again.
                PersistanceHelper.SaveValue(ident, true);

                if (MyMessageBox.Show(new MyMessageBoxInformation
                {
                    Owner = SybeNix.Main.AppHost.MainHost.Current.MainForm,
                    Text = introduction.Text,
                    Caption = AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.YesNo,
                    Icon = MessageBoxIcon.Question,
                    DefaultButton = MessageBoxDefaultButton.Button1,
                }
                .SetButtonText(DialogResult.Yes, global::SybeNix.Main.Properties.Resources.SR_Read)
                .SetButtonText(DialogResult.No, global::SybeNix.Main.Properties.Resources.SR_NoThanks)) == DialogResult.Yes)
                {
                    // The command name uses the same Unique suffix as the flag key, e.g.
                    // "CmdIntroduction.LinkedItems".
                    MainHost.Current.ExecuteOnlineCommand("CmdIntroduction." + introduction.Unique);
                }
            }
        }

        public static void ResetAll()
        {
            var allNames = PersistanceHelper.Storage.GetAllNames();

            if (allNames != null)
            {
                // Only keys carrying the DidShow prefix are removed; other stored values are left
                // untouched.
                foreach (var name in allNames.Where(name => name.StartsWithNoCase("IntroductionController.DidShow.")))
                {
                    PersistanceHelper.Storage.DeleteValue(name);
                }
            }
        }
    }

    internal static class KnownIntroductions
    {
        /// <summary>
        /// Each Unique value must be distinct, because it keys both the shown flag and the command.
        /// </summary>
        public static readonly Introduction LinkedItems = new Introduction { Text = global::SybeNix.Main.Properties.Resources.IntroductionLinkedItems, Unique = "LinkedItems", };
        public static readonly Introduction RemoveLink = new Introduction { Text = global::SybeNix.Main.Properties.Resources.IntroductionRemoveLink, Unique = "RemoveLink", };
    }
}
