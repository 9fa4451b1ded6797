/*
 * Declares settings access by name through an object-keyed indexer, plus bulk reading and writing
 * of every entry as MyTuple pairs.
 */
using Ralvenor.VoyagerLibrary.Common.Collections;

namespace SybeNix.Runtime.Code.BusinessObjects.Projects
{
    public interface ISettingsArrayAccess
    {
        #region array access

        object this[object name] { get; set; }

        MyTuple<object, object>[] GetAll();
        void SetAll( MyTuple<object, object>[] all );

        /// <summary>
        /// Flushes the cached fields.
        /// </summary>
        void Flush();

        #endregion
    }
}
