/*
 * Keeps file paths in a per-session list and hands out a fresh GUID string as a token for each
 * one. PutToInlineImageSession appends an entry and stores the list in session.
 * GetFromInlineImageSession looks up a path by token, then drops entries older than one minute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SybeNix.WebMvcApplication.ViewModels.Helper
{
    public class InlineImageSessionListItemModel
    {
        public String Path { get; set; }
        public DateTime DateLastUsed { get; set; }
        public string Guid { get; set; }
    }

    public static class InlineImageSessionHelper
    {
        private const String InlineImageSessionName = "InlineImage";

        public static String GetFromInlineImageSession(String guid)
        {
            object o = HttpContext.Current.Session[InlineImageSessionName];
            // If the session slot is empty or holds another type, a new empty list is used, so the
            // lookup yields null.
            List<InlineImageSessionListItemModel> pathObject = o as List<InlineImageSessionListItemModel> ?? new List<InlineImageSessionListItemModel>();
            // The lookup runs before pruning, so an entry that has just expired is still returned
            // on this call.
            var path = pathObject.FirstOrDefault(x => x.Guid == guid)?.Path;

            for (int i = 0; i < pathObject.Count; i++)
            {
                // Get never updates DateLastUsed, so an entry expires one minute after Put,
                // however often it is read.
                if (pathObject[i].DateLastUsed < DateTime.Now.AddMinutes(-1))
                {
                    pathObject.Remove(pathObject[i]);
                    // Stepping back after a removal keeps the index on the element that shifted
                    // into this slot. For example, removing index 1 of [A, B, C] moves C to index
                    // 1, and that slot is checked next.
                    i--;
                }
            }

            return path;
        }

        public static string PutToInlineImageSession(String path)
        {
            object o = HttpContext.Current.Session[InlineImageSessionName];
            List<InlineImageSessionListItemModel> pathObject = o as List<InlineImageSessionListItemModel> ?? new List<InlineImageSessionListItemModel>();

            InlineImageSessionListItemModel inlineImageSessionListItemModel = new InlineImageSessionListItemModel
            {
                DateLastUsed = DateTime.Now,
                Path = path,
                Guid = Guid.NewGuid().ToString()
            };
            pathObject.Add(inlineImageSessionListItemModel);

            // The list must be written back here because on the first call it is a new list that
            // session does not yet hold.
            HttpContext.Current.Session[InlineImageSessionName] = pathObject;
            return inlineImageSessionListItemModel.Guid;

        }
    }
}
