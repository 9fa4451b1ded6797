namespace SybeNix.Runtime.Code.BusinessObjects.Reporting
{
	/// <summary>
	/// Reporting TestResult Containers.
	/// </summary>
	public interface IReportingResultContainerAware
	{
		/// <summary>
		/// Projektname.
		/// </summary>
		string ProjectName { get; }

		/// <summary>
		/// ID.
		/// </summary>
		int ElementID { get; }
		
		/// <summary>
		/// Element: Eindeutiger Name.
		/// </summary>
		string ElementName { get; }

		/// <summary>
		/// Name des Testergebnisses.
		/// </summary>
		string CumulatedResultName { get; }
	}
}
