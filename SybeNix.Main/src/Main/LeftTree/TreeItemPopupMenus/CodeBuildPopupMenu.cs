/*
 * Builds the items of a DevExpress popup menu lazily and gives subclasses helpers that create
 * buttons and submenus bound to the menu's BarManager. A subclass fills in CreateMenuItems, and
 * callers run CheckCreateMenuItems before the menu is needed, so the items are built once per menu
 * instance. The vector variants reuse the raster helpers with no image and then switch the item to
 * an SVG icon.
 */
using System;
using DevExpress.XtraBars;
using DevExpress.Utils.Svg;
using System.Drawing;

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus
{
    public abstract class CodeBuildPopupMenu : PopupMenu
    {
        /// <summary>
        /// Set once the items have been built; it is never reset, so CreateMenuItems runs at most
        /// once per instance.
        /// </summary>
        private bool _createdMenuItems;

        /// <summary>
        /// Adds the menu's items, usually through the Create helpers below; called only from
        /// CheckCreateMenuItems.
        /// </summary>
        protected abstract void CreateMenuItems();

        protected CodeBuildPopupMenu(BarManager manager)
            : base(manager)
        {
        }

        #region CheckCreateMenuItems

        public void CheckCreateMenuItems()
        {
            if (!_createdMenuItems)
            {
                // The flag is set before CreateMenuItems runs, so a nested call made while the
                // items are being built does not build them a second time.
                _createdMenuItems = true;
                CreateMenuItems();
            }
        }

        #endregion

        #region CreateButton

        /// <summary>
        /// Returns the new button both as the BarItem result and through the out parameter, so
        /// callers can add it to a link collection and still keep the typed reference.
        /// </summary>
        protected BarItem CreateButton(string title,
            Image image, ItemClickEventHandler eventHandler, out BarButtonItem result,
            BarShortcut shortcut = null)
        {
            result = new BarButtonItem(base.Manager, title);
            result.Glyph = image;
            result.ItemClick += eventHandler;
            if (shortcut != null)
            {
                result.ItemShortcut = shortcut;
                // When a shortcut is given, it is assigned to the item and the text shown for it
                // in the menu is set to a single space.
                result.ShortcutKeyDisplayString = " ";
            }

            return result;
        }

        protected BarItem CreateSubItem(string title,
            Image image, EventHandler popup, out BarSubItem result)
        {
            result = new BarSubItem(base.Manager, title);
            result.Glyph = image;
            result.Popup += popup;
            return result;
        }

        #endregion

        #region Vector icon versions

        protected BarItem CreateVectorButton(string title,
            SvgImage image, ItemClickEventHandler eventHandler, out BarButtonItem result,
            BarShortcut shortcut = null)
        {
            var item = CreateButton(title, null, eventHandler, out result, shortcut);
            SetVectorImage(item, image);
            return item;
        }

        protected BarItem CreateVectorSubItem(string title,
            SvgImage image, EventHandler popup, out BarSubItem result)
        {
            var item = CreateSubItem(title, null, popup, out result);
            SetVectorImage(item, image);
            return item;
        }

        /// <summary>
        /// Clears any raster glyph first, then shows the SVG icon at 16 by 16 pixels with default
        /// colorization.
        /// </summary>
        private static void SetVectorImage(BarItem item, SvgImage image)
        {
            item.ImageOptions.Image = null;
            item.ImageOptions.SvgImage = image;
            item.ImageOptions.SvgImageSize = new Size(16, 16);
            item.ImageOptions.SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.Default;
        }

        #endregion
    }
}
