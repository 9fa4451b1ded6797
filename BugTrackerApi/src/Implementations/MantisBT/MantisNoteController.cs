/*
 * Applies the reporter and view state settings to a note being posted to a Mantis issue, using the
 * same user lookup as issue creation. The project whose users are searched comes from the issue
 * passed in, which may be null.
 */
using System;
using System.Collections.Generic;
using BugTrackerApi.Common;
using BugTrackerApi.Implementations.MantisBT.Models;
using BugTrackerApi.Internals;
using RestSharp;

namespace BugTrackerApi.Implementations.MantisBT
{
    internal class MantisNoteController
    {
        private RestClient client;

        public MantisNoteController(RestClient client, BugTrackerApiSettings settings)
        {
            this.client = client;
        }

        /// <summary>
        /// Unlike the issue version, there is no early return for a null dictionary, so view_state
        /// is assigned whenever the method completes. With a null bug, or one without a project,
        /// the project id part of the users path is empty.
        /// </summary>
        internal void FillAdvancedSettingsForNote(Dictionary<string, string>? advancedSettings, MantisNotePostData ind, MantisIssue? bug)
        {
            var reporter = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Mantis-Reporter");
            if (!string.IsNullOrEmpty(reporter))
            {
                var userRequest = new RestRequest($"projects/{bug?.project?.id}/users", Method.Get);
                userRequest.AddParameter("access_level", Convert.ToString(10), true);
                var userList = client.IntelliGet<MantisProjectUsersResponse>(userRequest);
                foreach (var user in userList?.users ?? new List<MantisUserRef>())
                {
                    // The first user whose email, id, login name or real name equals the setting,
                    // ignoring case, becomes the note's reporter. With no match the reporter is
                    // left as it was.
                    if ((string.IsNullOrEmpty(user.email) || string.Compare(reporter, user.email, StringComparison.OrdinalIgnoreCase) != 0)
                        && (user.id <= 0 || string.Compare(reporter, user.id.ToString(), StringComparison.OrdinalIgnoreCase) != 0)
                        && (string.IsNullOrEmpty(user.name) || string.Compare(reporter, user.name, StringComparison.OrdinalIgnoreCase) != 0)
                        && (string.IsNullOrEmpty(user.real_name) || string.Compare(reporter, user.real_name, StringComparison.OrdinalIgnoreCase) != 0))
                        continue;
                    ind.reporter = user;
                    break;
                }   // foreach - users
            }

            var viewState = BugTrackerHelper.GetAdvancedSettingValue(advancedSettings, "Mantis-ViewState");
            // Defaults to public when the setting is missing or empty.
            ind.view_state = !string.IsNullOrEmpty(viewState) ? new MantisEntityRef { id = viewState.ToInt32() } : new MantisEntityRef { id = (int)MantisMenuView.Public };
        }

    }
}
