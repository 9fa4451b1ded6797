/*
 * Connects the bug tracker abstraction to a Request Tracker server through its text-based REST
 * interface. Each operation builds an endpoint URL from the configured base URL, with the user
 * name and password in the query string. It packs field pairs into a single "content" form value
 * and sends it through a fresh RequestTrackerRestHelper. The result is checked with
 * CheckThrowIntelligent before any response lines are read. Creating an issue takes several round
 * trips in a fixed order: a queue lookup, the ticket post, then one comment post per attachment
 * once the ticket number is known. Several read operations throw NotSupportedException or return
 * null or an empty result.
 */
using System;
using System.Resources;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Serialization;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Params;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Properties;

namespace BugTrackerApi.Implementations.RequestTracker
{
    /// <summary>
    /// Instances hold only immutable settings, and every call builds its own helper and request, so
    /// no state is carried between calls.
    /// </summary>
    internal class RequestTrackerApi : IBugTrackerApiImplementation 
    {
        /// <summary>
        /// Prefix advertised to callers for advanced setting names. It must equal the AppPrefix
        /// plus hyphen that fillAdvancedSettings reads, or advertised names would never be found.
        /// </summary>
        private const string PrefixString = "RequestTracker-";

        /// <summary>
        /// Set once by the constructor and never null; supplies the base URL, credentials and proxy
        /// for every request.
        /// </summary>
        private readonly BugTrackerApiSettings _settings;

        #region Private helper functions

        

        /// <summary>
        /// Resolves a queue number to its name by posting an empty body to the queue endpoint and
        /// reading the "Name" line of the reply. Returns null when no such line exists, which
        /// GetProjects uses as its stop signal.
        /// </summary>
        private string getQueueNameByID( int id )
        {
            // CombineVirtual trims the slash between the parts, so a base ending in "/REST/1.0/"
            // and the part "/queue/3?..." join as "/REST/1.0/queue/3?...". Credentials are
            // URL-encoded so characters such as & or = in a password cannot split the query.
            string url = RequestTrackerRestHelper.CombineVirtual( _settings.WebServiceUrl, string.Format( "/queue/{0}?user={1}&pass={2}", id, HttpUtility.UrlEncode( _settings.UserName ), HttpUtility.UrlEncode( _settings.Password ) ) );
            // The category has no Values, so SendPostRequest skips it and sends an empty body.
            var postData = new[ ] { new RequestTrackerRestHelper.PostCategory( ) };
            var requestTracker = new RequestTrackerRestHelper( url, _settings );
            var result = requestTracker.SendPostRequest( postData );
            // Throws RequestTrackerApiException on a non-success status, or on any "#" line after
            // the first two lines of the reply other than the created, updated and
            // message-recorded confirmations.
            result.CheckThrowIntelligent( );
            // GetPairValue matches the name case-insensitively and only sees lines after the first
            // two of the reply.
            return RequestTrackerRestHelper.GetPairValue( result.ResultPairs, "Name" );
        }
        
        #endregion

        #region IBugTrackerApiImplementation Members

        /// <summary>
        /// Creates a ticket in the queue whose number is ProjectID, then uploads attachments one by
        /// one. An exception from any attachment upload leaves the ticket already created and the
        /// IssueCreated callback already run.
        /// </summary>
        IssueAddResult IBugTrackerApiImplementation.AddIssue( IssueAddInformation information )
        {
            string url = RequestTrackerRestHelper.CombineVirtual( _settings.WebServiceUrl, string.Format( "/ticket/new?user={0}&pass={1}", HttpUtility.UrlEncode( _settings.UserName ), HttpUtility.UrlEncode( _settings.Password ) ) );

            var contentValues = new List<RequestTrackerRestHelper.PostPair>( );
            // The queue name is fetched by a separate request before the ticket post, so a failing
            // queue lookup throws here, before BeforeCreateRequest runs.
            contentValues.AddRange( new[ ]
                                    {
                                        new RequestTrackerRestHelper.PostPair( ) { Name = "Queue", Value = this.getQueueNameByID( information.ProjectID ) },
                                        new RequestTrackerRestHelper.PostPair( ) { Name = "Subject", Value = information.Issue.Summary },
                                        new RequestTrackerRestHelper.PostPair( ) { Name = "Text", Value = information.Issue.Description }
                                    } );

            // Appends the predefined and custom fields after Queue, Subject and Text;
            // SendPostRequest writes each pair as a "Name: Value" line inside the one content
            // field.
            fillAdvancedSettings( information.Issue.AdvancedSettings, contentValues );

            // Request Tracker has no separate fields for the issue and a note added to it, so we don't have to implement any special inline workaround for that.
            var postData = new[ ]
                           {
                               new RequestTrackerRestHelper.PostCategory( )
                               {
                                   Name = @"content",
                                   Values = contentValues.ToArray( )
                               }
                           };

            // Runs just before the ticket post, after all field values have been resolved.
            information.BeforeCreateRequest?.Invoke( );

            var requestTracker = new RequestTrackerRestHelper( url, _settings );
            var result = requestTracker.SendPostRequest( postData );
            result.CheckThrowIntelligent( );

            // Reads the new ticket number from the confirmation line: "# Ticket 42 created." gives
            // 42 for both IDs. If no such line exists the group is empty and Convert.ToInt32
            // throws FormatException.
            var matches = Regex.Match( result.Result, @"# Ticket (\d+) created\.", RegexOptions.IgnoreCase );
            var issueResult = new IssueAddResult( )
                              {
                                  AlternativeIssueID = matches.Groups[ 1 ].Value,
                                  IssueID = Convert.ToInt32( matches.Groups[ 1 ].Value )
                              };

            // Runs before attachments are sent, so observers learn of the ticket even when a later
            // upload fails.
            information.IssueCreated?.Invoke( issueResult );

            // If succeeded we must now add the attachment separately, since the RT REST API doesn't support adding them at the same time.
            var attachments = information.Issue.Attachments;

            // The null-conditional comparison is false for a null array, so both null and empty
            // skip the upload.
            if( attachments?.Length > 0 )
            {
                attachments = information.Issue.Attachments;

                foreach( DorbevanAttachment attachment in attachments )
                {
                    // Each attachment is a separate comment post on the new ticket, in array
                    // order.
                    addAttachment( issueResult, attachment );
                }
            }

            return issueResult;
        }

        /// <summary>
        /// Adds ten fixed field pairs whether or not a setting is present. A missing one gets a
        /// null value, which SendPostRequest writes as an empty "Name: " line.
        /// </summary>
        private void fillAdvancedSettings( Dictionary<string, string> advancedSettings, List<RequestTrackerRestHelper.PostPair> contentValues )
        {
            const string AppPrefix = "RequestTracker";

            // Predefined 
            contentValues.Add( new RequestTrackerRestHelper.PostPair( ) { Name = "AdminCc", Value = BugTrackerHelper.GetAdvancedSettingValue( advancedSettings, AppPrefix + "-AdminCc", null ) } );
            contentValues.Add( new RequestTrackerRestHelper.PostPair( ) { Name = "Cc", Value = BugTrackerHelper.GetAdvancedSettingValue( advancedSettings, AppPrefix + "-Cc", null ) } );
            // Only Due is reformatted; Starts is passed through as given.
            contentValues.Add( new RequestTrackerRestHelper.PostPair( ) { Name = "Due", Value = checkFormatDate( BugTrackerHelper.GetAdvancedSettingValue( advancedSettings, AppPrefix + "-Due", null ) ) } );
            contentValues.Add( new RequestTrackerRestHelper.PostPair( ) { Name = "FinalPriority", Value = BugTrackerHelper.GetAdvancedSettingValue( advancedSettings, AppPrefix + "-FinalPriority", null ) } );
            contentValues.Add( new RequestTrackerRestHelper.PostPair( ) { Name = "InitialPriority", Value = BugTrackerHelper.GetAdvancedSettingValue( advancedSettings, AppPrefix + "-InitialPriority", null ) } );
            contentValues.Add( new RequestTrackerRestHelper.PostPair( ) { Name = "Owner", Value = BugTrackerHelper.GetAdvancedSettingValue( advancedSettings, AppPrefix + "-Owner", null ) } );
            contentValues.Add( new RequestTrackerRestHelper.PostPair( ) { Name = "Requestor", Value = BugTrackerHelper.GetAdvancedSettingValue( advancedSettings, AppPrefix + "-Requestor", null ) } );
            contentValues.Add( new RequestTrackerRestHelper.PostPair( ) { Name = "Starts", Value = BugTrackerHelper.GetAdvancedSettingValue( advancedSettings, AppPrefix + "-Starts", null ) } );
            contentValues.Add( new RequestTrackerRestHelper.PostPair( ) { Name = "Status", Value = BugTrackerHelper.GetAdvancedSettingValue( advancedSettings, AppPrefix + "-Status", null ) } );
            contentValues.Add( new RequestTrackerRestHelper.PostPair( ) { Name = "TimeEstimated", Value = BugTrackerHelper.GetAdvancedSettingValue( advancedSettings, AppPrefix + "-TimeEstimated", null ) } );

            // Custom fields
            if( advancedSettings != null )
            {
                const string prefix = AppPrefix + "-Custom-";

                foreach( var kvp in advancedSettings )
                {
                    string fullKey = kvp.Key;

                    // The key "RequestTracker-Custom-Severity" with value "High" becomes the pair
                    // "CF-Severity: High". Keys without the prefix are ignored here.
                    if( fullKey.StartsWith( prefix ) )
                    {
                        string field = kvp.Key.Substring( prefix.Length );
                        string value = kvp.Value;

                        contentValues.Add( new RequestTrackerRestHelper.PostPair( ) { Name = @"CF-" + field, Value = value } );
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites any text DateTime.TryParse accepts under the current culture into
        /// day-month-year order with 24-hour time and seconds. Null, empty and unparseable text are
        /// returned unchanged, so the server sees the raw value.
        /// </summary>
        private static string checkFormatDate( string text )
        {
            if( !string.IsNullOrEmpty( text ) )
            {
                DateTime result;

                if( DateTime.TryParse( text, out result ) )
                {
                    return result.ToString( "dd-MM-yyyy HH:mm:ss" );
                }
            }

            return text;
        }

        /// <summary>
        /// Posts the attachment to the ticket's comment endpoint as multipart form data; the file
        /// name serves as both the comment text and the attachment name.
        /// SendSpecializedPostRequestWithAttachment throws for null or zero-length content, so an
        /// empty file stops the remaining uploads.
        /// </summary>
        private void addAttachment( BugTrackerApi.Common.Params.IssueAddResult issueResult, DorbevanAttachment attachment )
        {
            string url = RequestTrackerRestHelper.CombineVirtual( _settings.WebServiceUrl, string.Format( "/ticket/{0}/comment?user={1}&pass={2}", issueResult.IssueID, HttpUtility.UrlEncode( _settings.UserName ), HttpUtility.UrlEncode( _settings.Password ) ) );
            var requestTracker = new RequestTrackerRestHelper( url, _settings );

            var result = requestTracker.SendSpecializedPostRequestWithAttachment( issueResult.IssueID, attachment.FileName, attachment.FileName, attachment.FileContent );
            result.CheckThrowIntelligent();
        }

        /// <summary>
        /// Rejects null settings with ArgumentException, using the localized resource message.
        /// </summary>
        public RequestTrackerApi( BugTrackerApiSettings settings )
        {
            if ( settings != null )
            {
                _settings = settings;
            }
            else
            {
                throw new ArgumentException( Resources.MissingBugTrackerApiSettings, @"settings" );
            }
        }

        /// <summary>
        /// Adds a note by posting the "correspond" action to the ticket's comment endpoint. BugID
        /// is written with invariant culture so the id never gets group separators.
        /// </summary>
        NoteAddResult IBugTrackerApiImplementation.AddNote( NoteAddInformation information )
        {
            string url = RequestTrackerRestHelper.CombineVirtual( _settings.WebServiceUrl, string.Format( "/ticket/{0}/comment?user={1}&pass={2}", information.BugID, HttpUtility.UrlEncode( _settings.UserName ), HttpUtility.UrlEncode( _settings.Password ) ) );

            var contentValues = new List<RequestTrackerRestHelper.PostPair>( );
            contentValues.AddRange( new[ ]
                                    {
                                        new RequestTrackerRestHelper.PostPair( ) { Name = "id", Value = information.BugID.ToString( CultureInfo.InvariantCulture ) },
                                        new RequestTrackerRestHelper.PostPair( ) { Name = "Action", Value = "correspond" },
                                        new RequestTrackerRestHelper.PostPair( ) { Name = "Text", Value = information.Note }
                                    } );

            var postData = new[ ]
                           {
                               new RequestTrackerRestHelper.PostCategory( )
                               {
                                   Name = @"content",
                                   Values = contentValues.ToArray( )
                               }
                           };

            var requestTracker = new RequestTrackerRestHelper( url, _settings );
            var result = requestTracker.SendPostRequest( postData );
            result.CheckThrowIntelligent( );

            // The reply is not parsed for a note number, so NoteID is always -1 and the issue IDs
            // simply echo the request.
            return new NoteAddResult( )
                   {
                       AlternativeIssueID = information.BugID.ToString( CultureInfo.InvariantCulture ),
                       IssueID = information.BugID,
                       NoteID = -1
                   };
        }

        /// <summary>
        /// Existence needs two conditions: no "# Ticket N does not exist." text, and a non-empty
        /// "id" pair in the reply. For BugID 7 the search string is "# Ticket 7 does not exist.".
        /// </summary>
        IssueIDExistsResult IBugTrackerApiImplementation.IssueIDExists( IssueIDExistsInformation information )
        {
            string url = RequestTrackerRestHelper.CombineVirtual( _settings.WebServiceUrl, string.Format( "/ticket/{0}/show?user={1}&pass={2}", information.BugID, HttpUtility.UrlEncode( _settings.UserName ), HttpUtility.UrlEncode( _settings.Password ) ) );
            var postData = new[ ] { new RequestTrackerRestHelper.PostCategory( ) };
            var requestTracker = new RequestTrackerRestHelper( url, _settings );
            // The result is not checked with CheckThrowIntelligent, so a reply containing error
            // lines is judged only by the two tests below.
            var result = requestTracker.SendPostRequest( postData );

            return new IssueIDExistsResult( ) { Exists =  result.Result.IndexOf( string.Format( "# Ticket {0} does not exist.", information.BugID ), StringComparison.InvariantCultureIgnoreCase ) < 0 && !string.IsNullOrEmpty( RequestTrackerRestHelper.GetPairValue( result.ResultPairs, @"id" ) ) };
        }

        /// <summary>
        /// Builds the help text returned by GetCapabilities, describing URL formats and how to pass
        /// custom field values.
        /// </summary>
        private static string getAdvancedSettingValuesDescription( )
        {
            var result = new StringBuilder( );
            result.AppendLine( @"Use the following formats for the URLs:" );
            result.AppendLine( );
            result.AppendLine( string.Format( "{0} = {1}", "Web service URL", "https://bugs.my-domain.com/demos/testing/REST/1.0/" ) );
            result.AppendLine( string.Format( "{0} = {1}", "Project URL", "(does not apply to Request Tracker)" ) );
            result.AppendLine( string.Format( "{0} = {1}", "Root URL", "http://bugs.my-domain.com" ) );
            // "{BugID}" is a format argument rather than part of the format string, so it appears
            // literally in the text.
            result.AppendLine( string.Format( "{0} = {1}", "Ticket URL", "https://bugs.my-domain.com/Ticket/Display.html?id={BugID}" ) );
            result.AppendLine( );
            // The prefix shown here is "RequestTracker-Custom-", the same prefix
            // fillAdvancedSettings strips from custom field keys.
            result.AppendLine( string.Format( "Pass custom values with a prefix '{0}', followed by the custom field name in , e.g. '{0}MyCustomField'.", PrefixString + "Custom-" ) );
            result.AppendLine( );
            result.AppendLine( @"Place cryptic values with description in angle brackets like 'Some value <5>' or 'Some other value <6>'." );
            result.AppendLine( );
            result.AppendLine( @"Separator character for a multi-select field is the semicolon (';')." );
            result.AppendLine( );

            return result.ToString( );
        }

        /// <summary>
        /// Lists the names callers may use as advanced settings; the last entry is a prefix to
        /// which a custom field name is appended.
        /// </summary>
        private static string[ ] getSupportedAdvancedSettingsNames( )
        {
            var result = new List<string>( );

            result.AddRange( new[ ]
                             {
                                 PrefixString + "Requestor",
                                 PrefixString + "Cc",
                                 PrefixString + "AdminCc",
                                 PrefixString + "Owner",
                                 PrefixString + "Status",
                                 PrefixString + "InitialPriority",
                                 PrefixString + "FinalPriority",
                                 PrefixString + "TimeEstimated",
                                 PrefixString + "Starts",
                                 PrefixString + "Due",
                                 PrefixString + "Custom-"
                             } );

            // Sorted with the default string comparer so callers get an alphabetical list.
            result.Sort( );

            return result.ToArray( );
        }

        /// <summary>
        /// Returns null rather than an empty result, so callers must check for null.
        /// </summary>
        FieldListValuesResult IBugTrackerApiImplementation.GetListValues( FieldListValuesInformation information )
        {
            // Request Tracker doesn't expose the information via the API.
            return null;
        }

        ProjectResult IBugTrackerApiImplementation.GetProject( ProjectInformation information )
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Discovers queues by probing numbers from 1 upward and stopping at the first one whose
        /// name lookup returns null or empty. Queues numbered after that point are not listed. An
        /// exception from any lookup propagates, and no partial list is returned.
        /// </summary>
        ProjectsResult IBugTrackerApiImplementation.GetProjects( ProjectsInformation information )
        {
            /* We need to figure out the amount of queues. The API doesn't provide for this information,
             * so we just run and increment the queue numbers until we where no names are found. */

            var list = new List<DorbevanProject>( );

            // Not sure if the number should begin at zero or one...
            int queueID = 1;

            while( true )
            {
                string name = getQueueNameByID( queueID );

                if( string.IsNullOrEmpty( name ) )
                {
                    break;
                }

                // Value holds the queue number as invariant-culture text.
                list.Add( new DorbevanProject( ) { Name = name, Value = queueID.ToString( CultureInfo.InvariantCulture ) } );

                queueID++;
            }
           
            return new ProjectsResult( ) { Infos = list.ToArray( ) };
        }

        CustomFieldsResult IBugTrackerApiImplementation.GetCustomFields( CustomFieldsInformation information )
        {
            // Returns null, like GetListValues, so callers must check for null.
            return null;
        }

        NotesQueryResult IBugTrackerApiImplementation.GetNotesForIssue( NotesQueryInformation information )
        {
            /* As shown in https://fsrequesttracker3.codeplex.com/discussions/355706#post1101235
             * There's no way to retrieve notes directly, one must inspect the transactions. */

            throw new NotSupportedException( );
        }

        IssuesForProjectResult IBugTrackerApiImplementation.GetIssuesForProject( IssuesForProjectInformation information )
        {
            /* RT doesn't have a direct way of querying for open or closed projects, we would need to specifically
             * exclude all the known statii for new, resolved and rejected projects. */
            throw new NotSupportedException( );
        }

        IssueResult IBugTrackerApiImplementation.GetIssue( IssueInformation information )
        {
            BugTrackerHelper.CleanupAdvancedSettings( information.AdvancedSettings );

            /* Unfortunately, just as with notes, Issues require separate inspection logic since there's no
             * REST API for retrieving them; instead of getting a structured XML output back you get a
             * series of HTML forms. */
            return new IssueResult( );
        }

        /// <summary>
        /// AcceptsHtmlInput is false because notes and descriptions are sent as plain "Name: Value"
        /// lines, with line breaks turned into continuation lines by makeMultiLine.
        /// </summary>
        CapabilitiesResult IBugTrackerApiImplementation.GetCapabilities( CapabilitiesInformation information )
        {
            return new CapabilitiesResult( )
                   {
                       AcceptsHtmlInput = false,
                       AdvancedSettingValuesDescription = getAdvancedSettingValuesDescription( ),
                       SupportedAdvancedSettingsNames = getSupportedAdvancedSettingsNames( )
                   };
        }

        #endregion
    }
}
