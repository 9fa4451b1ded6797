/*
 * Describes the per-vendor import sources and derives folder paths and row filtering from vendor
 * metadata columns. SourceMetadata resolves its columns once in the constructor, reading Jira
 * issue types, Qase suite tables or TestRail section depths depending on the RowMetadata kind and
 * on whether the FolderPath mapping points at that vendor's section or suite column. Folder is
 * stateful for TestRail, so rows must be passed in sheet order, while Qase suites are indexed up
 * front.
 */
#nullable enable
namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

public static partial class VendorMigrationPackageReader
{
   private sealed partial record XmlSource;
   /// <summary>
   /// Matches picks the sheets this source reads, and the optional Normalize rewrites the sheet
   /// list and may report diagnostics.
   /// </summary>
   private sealed record TabularSource(
      Func<Sheet,bool> Matches,
      Func<List<Sheet>,List<VendorMigrationDiagnostic>,List<Sheet>>? Normalize=null);
   private sealed record SourceAdapter(
      string Id,
      string[][] ColumnAliases,
      RowMetadata Metadata=RowMetadata.None,
      bool SupportsTables=true,
      XmlSource? Xml=null,
      TabularSource? Tabular=null,
      bool SupportsBinaryWorkbook=false,
      Func<byte[],List<VendorMigrationDiagnostic>,int,List<Sheet>>? ReadReportArchive=null)
   {
      /// <summary>
      /// An adapter counts as neutral only when its Id is exactly "neutral", compared ordinally and
      /// case-sensitively.
      /// </summary>
      public bool IsNeutral=>Id=="neutral";
   }
   /// <summary>
   /// Columns maps a field key to its column index in Sheet, and lookups elsewhere treat a missing
   /// key as -1.
   /// </summary>
   private sealed record SourceTable(Sheet Sheet,Dictionary<string,int> Columns,Dictionary<string,string> Defaults);

   private sealed record XrayStep(string Action,string Data,string Expected);

   private sealed class SourceMetadata
   {
      private const int MaximumSectionDepth=32;

      private static readonly HashSet<string> TestIssueTypes=new(StringComparer.OrdinalIgnoreCase) { "Test","Manual Test","Test Case","Testfall" };

      private readonly string sheetName;
      private readonly int issueType;
      private readonly int suiteOnly;
      private readonly int testRailSection;
      private readonly int sectionDepth;
      private readonly int testRailSuite;
      private readonly int qaseSuite;
      private readonly int qaseSuiteId;
      private readonly int qaseParentId;
      private readonly Dictionary<string,List<string>> sectionPaths=new(StringComparer.Ordinal);
      private readonly Dictionary<string,(string Title,string Parent)> qaseSuites=new(StringComparer.Ordinal);

      public SourceMetadata(RowMetadata source,SourceTable table,Dictionary<string,int> mapping)
      {
         int Column(string key)=>table.Columns.GetValueOrDefault(key,-1);
         sheetName=table.Sheet.Name;
         issueType=source==RowMetadata.Jira
            ? new[] { "Issue Type","Vorgangstyp" }.Select(Column).FirstOrDefault(index=>index>=0,-1) : -1;
         suiteOnly=source==RowMetadata.Qase ? Column("suite_without_cases") : -1;
         int requestedFolder=mapping.GetValueOrDefault("FolderPath",-1);
         // Each later index depends on the previous one: without a Section mapping no depth is
         // read, and without a depth the suite column is not read, so all of them stay -1.
         testRailSection=source==RowMetadata.TestRail&&requestedFolder==Column("Section") ? requestedFolder : -1;
         sectionDepth=testRailSection<0 ? -1 : Column("Section Depth");
         testRailSuite=sectionDepth<0 ? -1 : Column("Suite ID");
         qaseSuite=source==RowMetadata.Qase&&requestedFolder==Column("suite") ? requestedFolder : -1;
         qaseSuiteId=qaseSuite<0 ? -1 : Column("suite_id");
         qaseParentId=qaseSuiteId<0 ? -1 : Column("suite_parent_id");
         if(qaseSuiteId>=0)
            foreach(var row in table.Sheet.Rows.Skip(1).OrderByDescending(IsSuiteDefinition))
            {
               string id=Value(row,qaseSuiteId).Trim();
               string title=Value(row,qaseSuite).Trim();
               if(id.Length>0&&title.Length>0)
                  qaseSuites.TryAdd(id,(title,Value(row,qaseParentId).Trim()));
            }
      }

      public IEnumerable<int> UsedColumns=>new[] { issueType,suiteOnly,sectionDepth,testRailSuite,qaseSuiteId,qaseParentId }
         .Where(index=>index>=0);

      public bool Omit(Row row)
      {
         if(IsSuiteDefinition(row))
            return true;
         string value=Value(row,issueType).Trim();
         // Rows with an empty issue type are kept, and only a non-empty type outside
         // TestIssueTypes is omitted.
         return value.Length>0&&!TestIssueTypes.Contains(value);
      }

      public string Folder(Row row,int column,List<VendorMigrationDiagnostic> diagnostics)
      {
         string value=Value(row,column);
         return column==testRailSection&&sectionDepth>=0&&!string.IsNullOrWhiteSpace(value) ? TestRailFolder(row,value,diagnostics)
            : column==qaseSuite&&qaseSuiteId>=0 ? QaseFolder(row,value,diagnostics) : value;
      }

      private string TestRailFolder(Row row,string section,List<VendorMigrationDiagnostic> diagnostics)
      {
         string suite=Value(row,testRailSuite);
         // Each suite keeps its own stack of section names, which is changed as each row arrives.
         if(!sectionPaths.TryGetValue(suite,out var path))
            sectionPaths.Add(suite,path=[]);
         // Depth may be at most the current stack size. Rows A at 0, B at 1 and C at 1 give A, A/B
         // and A/C, while depth 3 after A/B is rejected and the raw section is returned.
         if(!int.TryParse(Value(row,sectionDepth),out int depth)||depth<0||depth>=MaximumSectionDepth||depth>path.Count)
         {
            diagnostics.Add(new VendorMigrationDiagnostic("UnsupportedColumnOmitted",sheetName,row.Number,"Section Depth",false));
            return section;
         }
         path.RemoveRange(depth,path.Count-depth);
         path.Add(section.Trim());
         return string.Join("/",path);
      }

      private string QaseFolder(Row row,string folder,List<VendorMigrationDiagnostic> diagnostics)
      {
         var titles=new List<string>();
         string id=Value(row,qaseSuiteId).Trim();
         if(id.Length==0)
            return folder;
         var seen=new HashSet<string>(StringComparer.Ordinal);
         while(id.Length>0)
         {
            // Stops on the 32-level limit, on a repeated id (a parent cycle) or on an unknown id,
            // and falls back to the unchanged folder value.
            if(titles.Count==MaximumSectionDepth||!seen.Add(id)||!qaseSuites.TryGetValue(id,out var suite))
            {
               diagnostics.Add(new VendorMigrationDiagnostic("UnsupportedColumnOmitted",sheetName,row.Number,"suite_parent_id",false));
               return folder;
            }
            titles.Add(suite.Title);
            id=suite.Parent;
         }
         // Titles were gathered from leaf to root. With suite 3 titled Login whose parent 1 is
         // Auth, the result is Auth/Login.
         titles.Reverse();
         return string.Join("/",titles);
      }

      private bool IsSuiteDefinition(Row row)
      {
         string value=Value(row,suiteOnly).Trim();
         return value=="1"||value.Equals("true",StringComparison.OrdinalIgnoreCase);
      }

      private static string Value(Row row,int column)
         =>row.Values.GetValueOrDefault(column)??string.Empty;
   }
}
