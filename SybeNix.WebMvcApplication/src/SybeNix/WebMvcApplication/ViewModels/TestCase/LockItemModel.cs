/*
 * Copies from a lock guard whether the item may be edited and the message that goes with that
 * state.
 */
using SybeNix.Runtime.Code.BusinessLogic.Locking;

namespace SybeNix.WebMvcApplication.ViewModels.TestCase
{
    public class LockItemModel
    {
        public LockItemModel(LockGuard @lock)
        {
            CanEdit = @lock.CanEdit;
            ErrorMessage = @lock.ErrorMessage;
        }

        public string ErrorMessage { get; set; }
        public bool CanEdit { get; set; }
    }
}
