/*
 * Wraps exactly one requirement folder, document or chapter and gives it a uniform ITitle view,
 * with Mode recording which kind it holds. The object-typed constructor picks the kind at run
 * time, while the three typed constructors set it directly. Value returns whichever reference is
 * set as a DBObjectBase. Title and TitleIntelligent forward to the wrapped object's ITitle members
 * according to Mode.
 */
using System;
using System.Diagnostics;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements
{
    /// <summary>
    /// The debugger view shows the kind and the forwarded TitleIntelligent, so evaluating it calls
    /// into the wrapped object.
    /// </summary>
    [DebuggerDisplay(@"{Mode}, '{TitleIntelligent}'")]
    public class ReqDocumentOrReqChapterHolder : ITitle
    {
        public enum HolderMode
        {
            ReqFolderHolder,
            ReqDocumentHolder,
            ReqChapterHolder
        }


        /// <summary>
        /// Type tests run in the order folder, document, chapter. Anything else raises
        /// ArgumentException, and so does null, because an is test fails on null.
        /// </summary>
        public ReqDocumentOrReqChapterHolder(object reqDocumentOrReqChapter)
        {
            if (reqDocumentOrReqChapter is ReqFolder)
            {
                ReqFolder = (ReqFolder)reqDocumentOrReqChapter;
                Mode = HolderMode.ReqFolderHolder;
            }
            else if (reqDocumentOrReqChapter is ReqDocument)
            {
                ReqDocument = (ReqDocument)reqDocumentOrReqChapter;
                Mode = HolderMode.ReqDocumentHolder;
            }
            else if (reqDocumentOrReqChapter is ReqChapter)
            {
                ReqChapter = (ReqChapter)reqDocumentOrReqChapter;
                Mode = HolderMode.ReqChapterHolder;
            }
            else
            {
                throw new System.ArgumentException();
            }
        }

        /// <summary>
        /// The typed overloads store the argument as given without a null check, so Mode can name a
        /// kind whose reference is null.
        /// </summary>
        public ReqDocumentOrReqChapterHolder(ReqFolder reqFolder)
        {
            ReqFolder = reqFolder;
            Mode = HolderMode.ReqFolderHolder;
        }

        public ReqDocumentOrReqChapterHolder(ReqDocument reqDocument)
        {
            ReqDocument = reqDocument;
            Mode = HolderMode.ReqDocumentHolder;
        }

        public ReqDocumentOrReqChapterHolder(ReqChapter reqChapter)
        {
            ReqChapter = reqChapter;
            Mode = HolderMode.ReqChapterHolder;
        }

        public ReqFolder ReqFolder { get; }
        public ReqDocument ReqDocument { get; }
        public ReqChapter ReqChapter { get; }
        /// <summary>
        /// Checks the document first, then the folder, and falls back to the chapter, so it returns
        /// null only when none of the three references is set.
        /// </summary>
        public DBObjectBase Value
        {
            get
            {
                if (ReqDocument != null)
                {
                    return ReqDocument;
                }
                if (ReqFolder != null)
                {
                    return ReqFolder;
                }
                return ReqChapter;
            }
        }

        public HolderMode Mode { get; }

        public string Title
        {
            get
            {
                // Each constructor either sets one of the three named modes or throws, so the
                // default arm only completes the switch.
                return Mode switch
                {
                    HolderMode.ReqFolderHolder => ((ITitle)ReqFolder).Title,
                    HolderMode.ReqDocumentHolder => ((ITitle)ReqDocument).Title,
                    HolderMode.ReqChapterHolder => ((ITitle)ReqChapter).Title,
                    _ => throw new ArgumentOutOfRangeException(),
                };
            }
            // The holder is read-only; a rename has to go through the wrapped object itself.
            set
            {
                throw new NotSupportedException();
            }
        }
        public string TitleIntelligent
        {
            get
            {
                return Mode switch
                {
                    HolderMode.ReqFolderHolder => ((ITitle)ReqFolder).TitleIntelligent,
                    HolderMode.ReqDocumentHolder => ((ITitle)ReqDocument).TitleIntelligent,
                    HolderMode.ReqChapterHolder => ((ITitle)ReqChapter).TitleIntelligent,
                    _ => throw new ArgumentOutOfRangeException(),
                };
            }
        }

        public override string ToString()
        {
            return TitleIntelligent;
        }
    }
}
