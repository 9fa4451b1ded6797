namespace SybeNix.WebMain.Models.TestCaseEdit
{
    /// <summary>
    /// TestFall Edit
    /// </summary>
    public class TestCaseViewModel
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }
    }
}
