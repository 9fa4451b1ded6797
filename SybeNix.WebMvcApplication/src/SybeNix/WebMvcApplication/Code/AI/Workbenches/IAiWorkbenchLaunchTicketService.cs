/*
 * Turns a workbench launch ticket into a protected string and back; Unprotect expects a value that
 * Protect produced.
 */
using Microsoft.AspNetCore.DataProtection;
using RuntimeWebMain.AI.Workbenches;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.WebMvcApplication.Code.AI.Workbenches;

public interface IAiWorkbenchLaunchTicketService
{
    string Protect(AiWorkbenchLaunchTicket ticket);
    AiWorkbenchLaunchTicket Unprotect(string protectedTicket);
}
