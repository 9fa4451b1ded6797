/*
 * Mirrors the stored most-recently-used project list into a ribbon submenu, between a fixed number
 * of leading and trailing menu links that the caller keeps. Each change goes to
 * MainHost.Current.MruController first, and then the submenu is rebuilt from storage, so the menu
 * follows what was saved. Clicking an entry hands its full path to the callback supplied at
 * construction. The constructor already reads MainHost.Current.MruController, so that controller
 * must exist before this class is created.
 */
using System;

using DevExpress.Utils;
using DevExpress.XtraBars;

using SybeNix.Main.AppHost;

using ZetaShortPaths;

namespace SybeNix.Main.Main {
    internal class MainFormMruController {
        private readonly BarSubItem _barSubRecentProjects;
        /// <summary>
        /// Number of links at the top of the submenu that rebuilding leaves in place.
        /// </summary>
        private readonly int _keepFirstItemCount;
        /// <summary>
        /// Number of links at the bottom that are left in place; recent entries are inserted just
        /// above them.
        /// </summary>
        private readonly int _keepLastCount;
        private readonly MainFormMruMenuClickedEventHandler _mruMenuClicked;

        public MainFormMruController(BarSubItem barSubRecentProjects,
                MainFormMruMenuClickedEventHandler mruMenuClicked,
                int keepFirstItemCount, int keepLastCount) {
            _barSubRecentProjects = barSubRecentProjects;
            _mruMenuClicked = mruMenuClicked;
            _keepFirstItemCount = keepFirstItemCount;
            _keepLastCount = keepLastCount;

            loadMruFileProjects();
        }

        /// <summary>
        /// Rebuilds the entries: it drops everything between the kept head and tail, then inserts
        /// one button per stored path.
        /// </summary>
        private void loadMruFileProjects() {
            if (_keepFirstItemCount + _keepLastCount > 0) {
                // Removes the link right after the kept head until only the head and tail remain;
                // for example, with 2 leading, 1 trailing and 6 links, it removes three and leaves
                // 3.
                while (_barSubRecentProjects.ItemLinks.Count - _keepLastCount > _keepFirstItemCount) {
                    _barSubRecentProjects.ItemLinks.RemoveAt(_keepFirstItemCount);
                }
                for (int i = 0; i < _keepLastCount; i++) {
                    if (_barSubRecentProjects.ItemLinks.Count > _keepFirstItemCount + _keepLastCount) {
                        _barSubRecentProjects.ItemLinks.RemoveAt(_barSubRecentProjects.ItemLinks.Count - 1);
                    }
                }
            } else {
                // With nothing to keep, every link is removed, including ones not created here.
                _barSubRecentProjects.ItemLinks.Clear();
            }

            string[] mruProjects = MainHost.Current.MruController.coreLoadMruProjectFiles();
            // An empty list leaves Visibility and Enabled as they were.
            if (mruProjects.Length > 0) {
                _barSubRecentProjects.Visibility = BarItemVisibility.Always;
                _barSubRecentProjects.Enabled = true;

                int mruProjectCount = 0;
                foreach (var file in mruProjects) {
                    var lFilename = ZetaShortPaths.ZspPathHelper.GetFileNameFromFilePath(file.TrimEnd());
                    // Paths whose file-name part is blank or whitespace get no button and do not
                    // count toward the separator.
                    if (!string.IsNullOrWhiteSpace(lFilename)) {
                        var bbi = new BarButtonItem {
                            Caption = lFilename,
                            SuperTip = createToolTip(file),
                            Tag = file,
                            Enabled = true,
                            Visibility = BarItemVisibility.Always
                        };
                        bbi.ItemClick += new ItemClickEventHandler(recentProjectItem_ItemClick);

                        // Inserting at Count minus the tail size keeps each new button directly
                        // above the kept tail, so the buttons appear in stored order.
                        var link = _barSubRecentProjects.ItemLinks.Insert(
                            _barSubRecentProjects.ItemLinks.Count - _keepLastCount, bbi);

                        // The first added entry starts a group, which draws a separator between
                        // the kept head and the recent entries.
                        if (mruProjectCount == 0) {
                            link.BeginGroup = true;
                        }

                        mruProjectCount++;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a hover tip with the file name as its title and the full path as its body, with
        /// MaxWidth set to 400.
        /// </summary>
        private static SuperToolTip createToolTip(string file) {
            SuperToolTip toolTip = new SuperToolTip {
                MaxWidth = 400
            };
            toolTip.Items.Add(new ToolTipTitleItem {
                Text = ZspPathHelper.GetFileNameFromFilePath(file.TrimEnd())
            });
            toolTip.Items.Add(new ToolTipItem {
                Text = file
            });

            return toolTip;
        }

        private void recentProjectItem_ItemClick(object sender, ItemClickEventArgs e) {
            // Tag holds the full stored path that was set when the button was built.
            string path = (string)e.Item.Tag;
            if (!string.IsNullOrEmpty(path)) {
                _mruMenuClicked.Invoke(sender, new MainFormMruMenuClickedEventArgs(path));
            } else {
                // remove it from mru list
                MainHost.Current.MruController.RemoveMruProjectFile(new ZspFileOrDirectoryInfo(path));
            }
        }

        /// <summary>
        /// Stores first and then rebuilds, so the menu shows the list as saved, including an
        /// existing path moved to the top or a missing one dropped.
        /// </summary>
        public void AddFile(ZetaShortPaths.ZspFileOrDirectoryInfo file) {
            MainHost.Current.MruController.addMruProjectFile(file);
            loadMruFileProjects();
        }

        public void RemoveFile(ZetaShortPaths.ZspFileOrDirectoryInfo path) {
            MainHost.Current.MruController.RemoveMruProjectFile(path);
            loadMruFileProjects();
        }

        public void Clear() {
            MainHost.Current.MruController.Clear();
            loadMruFileProjects();
        }
    }

    public class MainFormMruMenuClickedEventArgs(string path) : EventArgs {
        /// <summary>
        /// Creates a new ZspFileOrDirectoryInfo on every read of the property.
        /// </summary>
        public ZetaShortPaths.ZspFileOrDirectoryInfo Path => new ZetaShortPaths.ZspFileOrDirectoryInfo(path);
    }
}
