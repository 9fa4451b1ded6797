/*
 * Holds an HTTP context accessor, a project context and a QuickLoad flag.
 */
using Microsoft.AspNetCore.Http;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects
{
	public sealed class ProjectCreationInformation
	{
		public IHttpContextAccessor WebContext
		{
			get;
			set;
		}

		public ProjectContext Context
			{
			get;
			set;
			}

		public bool QuickLoad
		{
			get;
			set;
		}
	}
}
