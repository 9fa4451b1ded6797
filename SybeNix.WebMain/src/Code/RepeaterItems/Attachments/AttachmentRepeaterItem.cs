/*
 * Presents an attachment to a repeater as ready-to-bind values: the row striping class, error
 * classes, a download link, file size and change date. Every file-dependent value checks
 * Item.FileExists first. When the file is missing, the value falls back to an empty string, and
 * the column and link get the attachment_error class instead. The collection class is a typed list
 * built on RepeaterItemCollectionBase.
 */
using System;
using System.Collections.Generic;
using SybeNix.WebMain.Code.RepeaterItems.Base;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.WebMain.Code.RepeaterItems.Attachments
{
    public class AttachmentRepeaterItem : RepeaterItemBase<AttachmentRepeaterItem, Attachment>
    {
        /// <summary>
        /// Set by the caller; SelectAttachments assigns 0, 1, 2 and so on in enumeration order.
        /// </summary>
        public int RunningIndex { get; set; }

        public bool FileExists
        {
            get { return Item.FileExists; }
        }


        public string RowCssClass
        {
            get
            {
                // Even indexes are striped: 0 gives "colored", 1 gives empty, 2 gives "colored".
                if ((RunningIndex % 2) != 0)
                {
                    return String.Empty;
                }
                else
                {
                    return "colored";
                }
            }
        }

        public string ColumnCssClass
        {
            get
            {
                if (Item.FileExists == false)
                {
                    return "attachment_error";
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        public string HyperLinkCssClass
        {
            get
            {
                if (Item.FileExists == false)
                {
                    return "attachment_error";
                }
                else
                {
                    return String.Empty;
                }
            }
        }


        public string DownloadUrl
        {
            get
            {
                // A missing file gives an empty URL, so no link points at an absent file.
                if (Item.FileExists == true)
                {
                    var queryString = new Ralvenor.VoyagerLibrary.WebForms.QueryString();
                    // Parameters are cleared before ID is set, so the URL is built from the
                    // handler path and ID.
                    queryString.RemoveAllParameters();
                    queryString.BeforeUrl = @"~/UI/Attachments/DownloadAttachment.ashx";
                    // Invariant culture keeps the ID digits the same whatever the request culture.
                    queryString["ID"] = Item.ID.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    return queryString.AllUrl;
                }
                else
                {
                    return String.Empty;
                }
            }
        }


        public string UserReadableName
        {
            get { return Item.UserReadableName; }
        }

        public string PrintableFileSize
        {
            get
            {
                if (Item.FileExists == true)
                {
                    return Item.PrintableFileSize;
                }
                else
                {
                    return String.Empty;
                }

            }
        }

        public string FileChangeDate
        {
            get
            {
                // Size and date are read only when the file exists; otherwise both are empty
                // strings.
                if (Item.FileExists == true)
                {
                    return SybeNixStringHelper.FormatDateAndTime(Item.FileChangeDate);
                }
                else
                {
                    return String.Empty;
                }
            }
        }
    }

    public class AttachmentRepeaterItemCollection : RepeaterItemCollectionBase<AttachmentRepeaterItem, Attachment>
    {
        public AttachmentRepeaterItemCollection() { }

        public AttachmentRepeaterItemCollection(IEnumerable<AttachmentRepeaterItem> items)
            : base(items)
        { }
    }
}
