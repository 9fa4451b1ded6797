// Stand-in for the vendor's export options.
namespace DevExpress.XtraPrinting
{
	public class XlsxExportOptions { }
}

namespace DevExpress.XtraPrinting
{
	public class PrintingSystemBase { }
	public class VisualBrick { }
}
