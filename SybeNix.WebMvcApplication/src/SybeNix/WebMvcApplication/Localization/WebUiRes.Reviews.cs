/*
 * Gives short property names to resource texts stored under suffixed keys, and adds two texts that
 * are read from the resource manager directly.
 */
namespace SybeNix.WebMvcApplication.Localization {
    // Names the review and package code uses for texts that the resources hold under a suffixed key.
    public partial class WebUiRes {
        /// <summary>
        /// Each alias is an expression-bodied getter, so it reads the suffixed property again on
        /// every access and caches nothing here.
        /// </summary>
        public static string UiNoReviewGroupIsConfigured => UiNoReviewGroupIsConfigured_2FECB613;
        public static string UiOnlyItemsThatAreCurrentlyInReviewCan => UiOnlyItemsThatAreCurrentlyInReviewCan_B9918C12;
        public static string UiReviewIsNotActiveForThisProject => UiReviewIsNotActiveForThisProject_EAC11BE0;
        public static string UiTheCommentMustContainAtLeast0Characters => UiTheCommentMustContainAtLeast0Characters_0DCE82EE;
        public static string UiTheItemIsAlreadyInReview => UiTheItemIsAlreadyInReview_83F78F78;
        public static string UiTheReviewGroupWasNotFound => UiTheReviewGroupWasNotFound_3C790B55;
        public static string UiTheReviewItemTypeIsInvalid => UiTheReviewItemTypeIsInvalid_205C63E5;
        public static string UiTheReviewItemWasNotFound => UiTheReviewItemWasNotFound_CF791D07;
        public static string UiTheTargetStatusIsInvalid => UiTheTargetStatusIsInvalid_8FC4BD56;

        /// <summary>
        /// Unlike the aliases, this getter passes its key string to ResourceManager with
        /// resourceCulture; if the key is renamed, GetString finds no entry and returns null.
        /// </summary>
        public static string UiTheCloneModeIsInvalid_17235C8C {
            get { return ResourceManager.GetString("UiTheCloneModeIsInvalid_17235C8C", resourceCulture); }
        }

        /// <summary>
        /// The key keeps its double underscore and lowercase suffix exactly as written, because the
        /// lookup matches the resource name literally.
        /// </summary>
        public static string UiThePackageWasCopiedSuccessfully__8ca39159 {
            get { return ResourceManager.GetString("UiThePackageWasCopiedSuccessfully__8ca39159", resourceCulture); }
        }
    }
}
