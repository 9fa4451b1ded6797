namespace SybeNix.WebMvcApplication.Localization {
    /// <summary>
    ///   En stærkt typet ressourceklasse til at slå lokaliserede strenge op mv. .
    /// </summary>
    // Denne klasse blev automatisk genereret af klassen StronglyTypedResourceBuilder
    // med skrivebeskyttelse, der er blevet genereret af ResGen eller Visual Studio.
    // For at tilføje eller fjerne et medlem skal du redigere .ResX-filen og derefter
    // genskabe ResGen, evt. under geninstallation af Visual Studio.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class AcceptanceInvitationRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AcceptanceInvitationRes() {
        }
        
        /// <summary>
        ///   Returnerer den cachelagrede ResourceManager-forekomst, der anvendes af denne klasse.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SybeNix.WebMvcApplication.Localization.AcceptanceInvitationRes", typeof(AcceptanceInvitationRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Tilsidesæt den aktuelle tråds CurrentUICulture-egenskab for alle
        ///   ressourceopslag, der anvender denne stærkt indtastede ressourceklasse.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Accepted.
        /// </summary>
        public static string Accepted {
            get {
                return ResourceManager.GetString("Accepted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Accepted with conditions.
        /// </summary>
        public static string AcceptedWithConditions {
            get {
                return ResourceManager.GetString("AcceptedWithConditions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Back.
        /// </summary>
        public static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Cancel.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Captured.
        /// </summary>
        public static string Captured {
            get {
                return ResourceManager.GetString("Captured", resourceCulture);
            }
        }

        /// <summary>
        ///   Søger efter en lokaliseret streng som svarer til Changes.
        /// </summary>
        public static string Changes {
            get {
                return ResourceManager.GetString("Changes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Comment.
        /// </summary>
        public static string Comment {
            get {
                return ResourceManager.GetString("Comment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Comparable.
        /// </summary>
        public static string Comparable {
            get {
                return ResourceManager.GetString("Comparable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Completed.
        /// </summary>
        public static string Completed {
            get {
                return ResourceManager.GetString("Completed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Confirm projection.
        /// </summary>
        public static string ConfirmProjection {
            get {
                return ResourceManager.GetString("ConfirmProjection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Confirm response.
        /// </summary>
        public static string ConfirmResponse {
            get {
                return ResourceManager.GetString("ConfirmResponse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Confirm revoke.
        /// </summary>
        public static string ConfirmRevoke {
            get {
                return ResourceManager.GetString("ConfirmRevoke", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Copied.
        /// </summary>
        public static string Copied {
            get {
                return ResourceManager.GetString("Copied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Copy.
        /// </summary>
        public static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Copy failed.
        /// </summary>
        public static string CopyFailed {
            get {
                return ResourceManager.GetString("CopyFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   Søger efter en lokaliseret streng som svarer til Counts.
        /// </summary>
        public static string Counts {
            get {
                return ResourceManager.GetString("Counts", resourceCulture);
            }
        }

        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Create.
        /// </summary>
        public static string Create {
            get {
                return ResourceManager.GetString("Create", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Day(s).
        /// </summary>
        public static string Days {
            get {
                return ResourceManager.GetString("Days", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Expired.
        /// </summary>
        public static string Expired {
            get {
                return ResourceManager.GetString("Expired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Expires.
        /// </summary>
        public static string Expires {
            get {
                return ResourceManager.GetString("Expires", resourceCulture);
            }
        }

        /// <summary>
        ///   Søger efter en lokaliseret streng som svarer til Final response.
        /// </summary>
        public static string FinalResponse {
            get {
                return ResourceManager.GetString("FinalResponse", resourceCulture);
            }
        }

        /// <summary>
        ///   Søger efter en lokaliseret streng som svarer til for.
        /// </summary>
        public static string For {
            get {
                return ResourceManager.GetString("For", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Frozen.
        /// </summary>
        public static string Frozen {
            get {
                return ResourceManager.GetString("Frozen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Identity.
        /// </summary>
        public static string IdentityWarning {
            get {
                return ResourceManager.GetString("IdentityWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Incomplete.
        /// </summary>
        public static string Incomplete {
            get {
                return ResourceManager.GetString("Incomplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Internal independent.
        /// </summary>
        public static string InternalIndependent {
            get {
                return ResourceManager.GetString("InternalIndependent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Invalid.
        /// </summary>
        public static string Invalid {
            get {
                return ResourceManager.GetString("Invalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Invitation link.
        /// </summary>
        public static string InvitationLink {
            get {
                return ResourceManager.GetString("InvitationLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Invitations.
        /// </summary>
        public static string Invitations {
            get {
                return ResourceManager.GetString("Invitations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Invited by.
        /// </summary>
        public static string InvitedBy {
            get {
                return ResourceManager.GetString("InvitedBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Enable JavaScript to use this safe response site. Without JavaScript, submit the invitation link as sent and respond in Invitations.
        /// </summary>
        public static string JavaScriptRequired {
            get {
                return ResourceManager.GetString("JavaScriptRequired", resourceCulture);
            }
        }

        /// <summary>
        ///   Søger efter en lokaliseret streng som svarer til Existing invitation links for the same recipient and scope are superseded.
        /// </summary>
        public static string LinkCreated {
            get {
                return ResourceManager.GetString("LinkCreated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til The link is valid until it is opened. The first browser to identify the recipient keeps the link; another browser stays pending and can be superseded until the first browser is not pending.
        /// </summary>
        public static string LinkOnce {
            get {
                return ResourceManager.GetString("LinkOnce", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til No mail server is configured. Copy the link manually.
        /// </summary>
        public static string NoMail {
            get {
                return ResourceManager.GetString("NoMail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til None.
        /// </summary>
        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Opening.
        /// </summary>
        public static string Opening {
            get {
                return ResourceManager.GetString("Opening", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Open points.
        /// </summary>
        public static string OpenPoints {
            get {
                return ResourceManager.GetString("OpenPoints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til One note per open point. Blank notes are not saved.
        /// </summary>
        public static string OpenPointsHelp {
            get {
                return ResourceManager.GetString("OpenPointsHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Pending.
        /// </summary>
        public static string Pending {
            get {
                return ResourceManager.GetString("Pending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Preview.
        /// </summary>
        public static string Preview {
            get {
                return ResourceManager.GetString("Preview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Opening and preview do not assume openPollCandidate. Inspect before deciding; export only after content, scope, authenticity, and stable version are verified.
        /// </summary>
        public static string PreviewHelp {
            get {
                return ResourceManager.GetString("PreviewHelp", resourceCulture);
            }
        }

        /// <summary>
        ///   Søger efter en lokaliseret streng som svarer til Recipient email.
        /// </summary>
        public static string RecipientEmail {
            get {
                return ResourceManager.GetString("RecipientEmail", resourceCulture);
            }
        }

        /// <summary>
        ///   Søger efter en lokaliseret streng som svarer til Recipient name.
        /// </summary>
        public static string RecipientName {
            get {
                return ResourceManager.GetString("RecipientName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Rejected.
        /// </summary>
        public static string Rejected {
            get {
                return ResourceManager.GetString("Rejected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Replaces.
        /// </summary>
        public static string Replaces {
            get {
                return ResourceManager.GetString("Replaces", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Select one response state before submitting.
        /// </summary>
        public static string ResponseRequired {
            get {
                return ResourceManager.GetString("ResponseRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Response saved. Server evidence remains authoritative.
        /// </summary>
        public static string ResponseSaved {
            get {
                return ResourceManager.GetString("ResponseSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Revoke.
        /// </summary>
        public static string Revoke {
            get {
                return ResourceManager.GetString("Revoke", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Revoked.
        /// </summary>
        public static string Revoked {
            get {
                return ResourceManager.GetString("Revoked", resourceCulture);
            }
        }

        /// <summary>
        ///   Søger efter en lokaliseret streng som svarer til Rows.
        /// </summary>
        public static string Rows {
            get {
                return ResourceManager.GetString("Rows", resourceCulture);
            }
        }

        /// <summary>
        ///   Søger efter en lokaliseret streng som svarer til Scope.
        /// </summary>
        public static string Scope {
            get {
                return ResourceManager.GetString("Scope", resourceCulture);
            }
        }

        /// <summary>
        ///   Søger efter en lokaliseret streng som svarer til Scope disclosed at send and view time.
        /// </summary>
        public static string ScopeDisclosure {
            get {
                return ResourceManager.GetString("ScopeDisclosure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Scopes differ.
        /// </summary>
        public static string ScopeWarning {
            get {
                return ResourceManager.GetString("ScopeWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Submit response.
        /// </summary>
        public static string SubmitResponse {
            get {
                return ResourceManager.GetString("SubmitResponse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Superseded.
        /// </summary>
        public static string Superseded {
            get {
                return ResourceManager.GetString("Superseded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Parallel open-point confirmation.
        /// </summary>
        public static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Søger efter en lokaliseret streng, der svarer til Unavailable.
        /// </summary>
        public static string Unavailable {
            get {
                return ResourceManager.GetString("Unavailable", resourceCulture);
            }
        }

        /// <summary>
        ///   Søger efter en lokaliseret streng som svarer til Your decision.
        /// </summary>
        public static string YourDecision {
            get {
                return ResourceManager.GetString("YourDecision", resourceCulture);
            }
        }
    }
}
