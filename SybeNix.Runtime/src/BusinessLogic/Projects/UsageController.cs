using System;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects
{
	/// <summary>
	/// Counts the users working in a project: a user is active while one of their keep-alives is
	/// younger than two keep-alive intervals, as the lock checks count it. The highest count seen
	/// is kept in the project's settings.
	/// </summary>
	public class UsageController : BusinessLogicControllerBase
	{
		private const string MaxActiveUsersSettingName = "MaxActiveUsers";

		public UsageController(Project project)
			: base(project)
		{
		}

		public sealed class UsageInfos
		{
			public int CurrentActiveUsers { get; set; }

			public int MaxActiveUsers { get; set; }
		}

		public UsageInfos GetInfos()
		{
			int current = getCurrentActiveUsers();
			return new UsageInfos
			{
				CurrentActiveUsers = current,
				MaxActiveUsers = Math.Max(current, getStoredMaxActiveUsers())
			};
		}

		/// <summary>
		/// Stores the current count when it is a new highest one.
		/// </summary>
		public void Process()
		{
			int current = getCurrentActiveUsers();
			if (current > getStoredMaxActiveUsers())
			{
				Project.Settings.DynamicSettings[MaxActiveUsersSettingName] = current;
			}
		}

		private int getStoredMaxActiveUsers()
		{
			return ConvertHelper.ToInt32(Project.Settings.DynamicSettings[MaxActiveUsersSettingName]);
		}

		private int getCurrentActiveUsers()
		{
			DateTime refDate = DateTime.Now.AddSeconds(-Project.Settings.KeepAliveSeconds * 2);
			return ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(
				"SELECT COUNT(DISTINCT [User]) FROM [KeepAlives] WHERE [LastDate]>=@Date",
				Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@Date", refDate))));
		}
	}
}
