/*
 * Manages named tables of test data owned by test units, and binds one row of a table to a test
 * case variant, or to planned variants of a run, by putting the row's values into the variant's
 * texts. Every public entry calls Begin, which checks the user, locks the tables involved and
 * returns the transaction that all reads, writes and permission checks share. Binding takes two
 * steps: Preview resolves the texts for a row and returns a SHA-256 fingerprint, and Apply
 * recomputes that preview and writes only when the fingerprint still matches and no diagnostics
 * arose. Data set edits use a revision string for the same optimistic check, and rows that a
 * variant binding still references cannot be removed. PrepareRunRows resolves the same texts for
 * up to 30 selected rows and writes nothing.
 */
using Newtonsoft.Json;
using System.Net;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using Ralvenor.VoyagerLibrary.Core.Tools;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData;
/// <summary>
/// The captured project and user scope every query and permission check; Begin rejects a user that
/// is null, has a non-positive ID or belongs to another project.
/// </summary>
public sealed class TestDataSetService(Project project,User user) {
    /// <summary>
    /// Limits shared by validation, preview and run preparation: MaximumPayloadBytes is 2 MiB of
    /// UTF-8 JSON, MaximumCellLength counts characters rather than bytes, and MaximumRunRows caps
    /// one run selection.
    /// </summary>
    public const int MaximumColumns=30,MaximumRows=1000,MaximumCellLength=32767,MaximumPayloadBytes=2097152,MaximumRunRows=30;
    /// <summary>
    /// Read-only path: the variant and the data set are loaded with read permission, and the
    /// transaction is disposed without a commit.
    /// </summary>
    public TestDataBindingPreview Preview(int variantId,Guid dataSetId,Guid rowId){using var tx=Begin();return Preview(tx,Variant(tx,variantId,false),Get(tx,dataSetId,false),rowId);}
    /// <summary>
    /// Shared by Preview and Apply, so both compute the fingerprint from the same state in the same
    /// way.
    /// </summary>
    TestDataBindingPreview Preview(ReleaseReviewTransaction tx,TestCaseVariant variant,TestDataSet data,Guid rowId) {
        var row=data.Rows.SingleOrDefault(r=>r.Id==rowId)??throw Error("NotFound");
        // Pairs column names with the row's cells by position; Validate guarantees equal lengths
        // and names that are unique ignoring case, so the ordinal-keyed dictionary meets no
        // duplicates. Example: columns [User, Pwd] with values [alpha, x1] give {User: alpha, Pwd:
        // x1}.
        var values=data.Columns.Select((k,i)=>(k,value:row.Values[i])).ToDictionary(x=>x.k,x=>x.value,StringComparer.Ordinal);
        var diag=new List<string>();
        var texts=ReadTexts(variant);
        // Serialized before the loop because the loop overwrites the templates and resolved values
        // of these same objects, and the fingerprint needs the texts as the variant currently
        // stores them.
        string fp=JsonConvert.SerializeObject(texts);
        long total=0;
        foreach(var text in texts){
            var source=TemplateSource(variant,text.Field);
            // When a stored binding text exists for this field and TryRebase accepts it, its
            // templates replace the current ones. Resolution then starts from the stored template,
            // since an earlier Apply wrote resolved values into the variant and the current text
            // may no longer contain the tokens.
            if(source!=null&&TestDataBindingCopy.TryRebase(source,text,out source)){text.TemplateRaw=source.TemplateRaw;text.TemplateHtml=source.TemplateHtml;}
            bool quick=text.Field.StartsWith("Quick:",StringComparison.Ordinal);
            // Quick fields are named Quick:{row}:{fieldId}, and the third segment picks the first
            // cell in any row with that field id to decide Markdown; First throws if no cell
            // matches. Example: Quick:2:15 looks up field id 15. Other texts follow the
            // project-wide editor mode.
            bool markdown=quick?variant.QuickRows.SelectMany(r=>r.Cells).First(c=>c.QuickStyleFieldID==int.Parse(text.Field.Split(':')[2])).QuickStyleField?.FieldInfo.AllowMarkdown==true:project.Settings.TextEditorMode==Projects.Settings.TextEditorMode.Markdown;
            ResolveBindingText(text,values,quick,markdown,diag);
            total+=Encoding.UTF8.GetByteCount(JsonConvert.SerializeObject(text));
            // Running total of each resolved text's JSON size; once it passes 2 MiB the loop stops
            // with TooLarge, and the remaining texts stay unresolved but still appear in the
            // result.
            if(total>MaximumPayloadBytes){diag.Add("TooLarge");break;}
        }
        // The whole array is checked as well, because its serialization adds brackets and
        // separators beyond the per-text sum; a repeated TooLarge is removed by the Distinct
        // below.
        if(Encoding.UTF8.GetByteCount(JsonConvert.SerializeObject(texts))>MaximumPayloadBytes)diag.Add("TooLarge");
        // The fingerprint covers the ids, the data set revision, the texts before resolution, the
        // current binding, the resolved texts and the reusable step sections, so a change to any
        // of them between Preview and Apply gives a Conflict.
        return new TestDataBindingPreview{VariantId=variant.ID,DataSetId=data.Id,RowId=rowId,DataSetRevision=data.Revision,Texts=texts,Diagnostics=[..diag.Distinct()],IsBound=variant.DataBinding!=null,Fingerprint=Hash(new{variant.ID,data.Id,data.Revision,rowId,values=fp,variant.DataBinding,texts,steps=ReusableTestSteps.ReusableTestStepService.CopySections(variant)})};
    }
    /// <summary>
    /// The raw text is resolved from the raw template, with the third flag true only for fields
    /// that are neither quick nor Markdown. Quick fields derive their HTML from the resolved raw
    /// text, either converted from Markdown or HTML-encoded. Other fields resolve the HTML template
    /// separately, so both passes add to the same diagnostics collection and can add the same entry
    /// twice.
    /// </summary>
    static void ResolveBindingText(TestDataText text,IReadOnlyDictionary<string,string> values,bool quick,bool markdown,ICollection<string> diagnostics){
        text.Raw=TestDataTextResolver.Resolve(text.TemplateRaw,values,!quick&&!markdown,markdown,diagnostics);
        text.Html=quick?markdown?Helper.MarkdownToHtmlConverter.Convert(text.Raw):WebUtility.HtmlEncode(text.Raw):TestDataTextResolver.Resolve(text.TemplateHtml,values,true,false,diagnostics);
    }
    /// <summary>
    /// Returns the variant's own binding text for the field first. Failing that, a non-primary
    /// variant whose texts WriteTexts has never materialized borrows the primary variant's binding
    /// text for the fields it inherits: an empty own description, steps or expected results without
    /// own managed steps, or section fields whose managed steps come from elsewhere. Otherwise it
    /// returns null.
    /// </summary>
    static TestDataText? TemplateSource(TestCaseVariant variant,string field)=>
        variant.DataBinding?.Texts.FirstOrDefault(t=>t.Field==field)??(!variant.IsPrimary&&!variant.DataTextMaterialized&&(field is "Prerequisites"&&Helper.SybeNixHtmlHelper.IsHtmlEmpty(variant.GetPrerequisitesDescription(ZetaHtmlEditControl.Code.Html.ImageExpandMode.OnlyXYizeGrowableImagesOrFollowParentExpansionSettings)) || (field=="Steps"&&!variant.HasOwnManagedTestSteps&&Helper.SybeNixHtmlHelper.IsHtmlEmpty(variant.GetTestStepsDescription(ZetaHtmlEditControl.Code.Html.ImageExpandMode.OnlyXYizeGrowableImagesOrFollowParentExpansionSettings))) || (field=="Expected"&&!variant.HasOwnManagedExpectedResults&&Helper.SybeNixHtmlHelper.IsHtmlEmpty(variant.GetExpectedResultsDescription(ZetaHtmlEditControl.Code.Html.ImageExpandMode.OnlyXYizeGrowableImagesOrFollowParentExpansionSettings))) || (field.StartsWith("SectionSteps:",StringComparison.Ordinal)&&!variant.HasOwnManagedTestSteps&&variant.HasManagedTestSteps) || (field.StartsWith("SectionExpected:",StringComparison.Ordinal)&&!variant.HasOwnManagedExpectedResults&&variant.HasManagedExpectedResults)) ? variant.TestCase.PrimaryVariant.DataBinding?.Texts.FirstOrDefault(t=>t.Field==field):null);
    /// <summary>
    /// The mutation scope encloses the transaction and is completed only after the commit.
    /// </summary>
    public TestDataBindingPreview Apply(int variantId,Guid dataSetId,Guid rowId,string expectedFingerprint){using var test=new TestCaseMutationScope(project);
        using var tx=Begin();var variant=Variant(tx,variantId,true);var data=Get(tx,dataSetId,false);var preview=Preview(tx,variant,data,rowId);
        // The caller's fingerprint must come from a preview of the same state; any change since
        // then ends in Conflict before anything is written.
        if(preview.Fingerprint!=expectedFingerprint)throw Error("Conflict");
        // Any diagnostic blocks the write with InvalidToken, including TooLarge.
        if(preview.Diagnostics.Length>0)throw Error("InvalidToken");
        // Non-quick test cases are changed inside a version change scope for this user; quick ones
        // get null, which the null-conditional Complete below handles.
        using var riskyChangeScope=variant.TestCase.IsQuick?null:TestCaseVersionService.BeginChange(variant.TestCase,user);
        var row=data.Rows.Single(r=>r.Id==rowId);WriteTexts(tx,variant,preview.Texts);
        // The snapshot keeps the columns, the values and the texts together with their templates,
        // which TemplateSource later reuses for this variant and for variants that inherit from it
        // as primary.
        var binding=new TestDataBindingSnapshot{DataSetId=data.Id,RowId=row.Id,DataSetRevision=data.Revision,Columns=data.Columns,Values=row.Values,Texts=preview.Texts};
        WriteBinding(tx,variantId,binding);
        // IsBound is set on the returned object because the preview was computed before the
        // binding existed.
        project.DataQuerier.CacheManager.InvalidateData();variant.Reload();riskyChangeScope?.Complete();tx.Commit();test.Complete();preview.IsBound=true;return preview;
    }
    public TestDataBindingPreview? GetBinding(int variantId){
        // Returns null when the variant has no binding; texts come from the stored snapshot, not
        // from the variant.
        using var tx=Begin();var preview=BindingPreview(Variant(tx,variantId,false));if(preview==null)return null;
        var set=Rows(tx,"SELECT [TestUnitID] FROM [TestDataSets] WHERE [ID]=@ID",("@ID",preview.DataSetId.ToString("D"))).SingleOrDefault();
        // Availability needs the data set to exist, read permission on its owning unit and the
        // bound row still present; an edited set that keeps the row id still counts as available
        // even when its revision differs.
        preview.SourceAvailable=set!=null&&Allowed(tx,Convert.ToInt32(set["TestUnitID"]),false)&&Convert.ToInt32(tx.Value("SELECT COUNT(*) FROM [TestDataRows] WHERE [DataSetID]=@Set AND [ID]=@Row",("@Set",preview.DataSetId.ToString("D")),("@Row",preview.RowId.ToString("D"))))==1;
        // Replaces any diagnostics with the single SourceUnavailable entry.
        if(!preview.SourceAvailable)preview.Diagnostics=["SourceUnavailable"];
        return preview;
    }
    /// <summary>
    /// This fingerprint covers the variant id, the stored binding and the variant's current texts,
    /// so it differs from Preview's; Unbind compares against it.
    /// </summary>
    static TestDataBindingPreview? BindingPreview(TestCaseVariant variant)=>variant.DataBinding is {} b?new TestDataBindingPreview{VariantId=variant.ID,DataSetId=b.DataSetId,RowId=b.RowId,DataSetRevision=b.DataSetRevision,IsBound=true,Texts=b.Texts,Fingerprint=Hash(new{variant.ID,binding=b,texts=ReadTexts(variant)})}:null;
    /// <summary>
    /// Needs an existing binding, otherwise NotFound, and a fingerprint from GetBinding for the
    /// same state. The variant texts are not rewritten, so the resolved values stay in place.
    /// </summary>
    public void Unbind(int variantId,string expectedFingerprint){
        using var test=new TestCaseMutationScope(project);
        using var tx=Begin();var variant=Variant(tx,variantId,true);
        if(variant.DataBinding==null)throw Error("NotFound");
        if(BindingPreview(variant)!.Fingerprint!=expectedFingerprint)throw Error("Conflict");
        using var riskyChangeScope=variant.TestCase.IsQuick?null:TestCaseVersionService.BeginChange(variant.TestCase,user);
        WriteBinding(tx,variantId,null);project.DataQuerier.CacheManager.InvalidateData();variant.Reload();riskyChangeScope?.Complete();tx.Commit();test.Complete();
    }
    /// <summary>
    /// Null clears the set, row and payload columns together; otherwise the payload holds the
    /// snapshot as JSON.
    /// </summary>
    internal static void WriteBinding(ReleaseReviewTransaction tx,int variantId,TestDataBindingSnapshot? binding)=>tx.Execute("UPDATE [TestCaseVariants] SET [DataBindingSetID]=@Set,[DataBindingRowID]=@Row,[DataBindingPayload]=@Payload WHERE [ID]=@ID",("@ID",variantId),("@Set",binding?.DataSetId.ToString("D")),("@Row",binding?.RowId.ToString("D")),("@Payload",binding==null?null:JsonConvert.SerializeObject(binding)));
    /// <summary>
    /// Field names built here, such as Prerequisites, SectionSteps:0 or Quick:1:7, are the keys
    /// that Preview, WriteTexts and stored bindings match on. Null values become empty strings, and
    /// the template and resolved values start out equal.
    /// </summary>
    static TestDataText[] ReadTexts(TestCaseVariant variant) {
        var result=new List<TestDataText>();
        void one(string field,string raw,string html,string displayName="") => result.Add(new TestDataText{Field=field,DisplayName=displayName,TemplateRaw=raw??"",TemplateHtml=html??"",Raw=raw??"",Html=html??""});
        one("Prerequisites",variant.GetEffectivePrerequisitesDescriptionRaw(ZetaHtmlEditControl.Code.Html.ImageExpandMode.OnlyXYizeGrowableImagesOrFollowParentExpansionSettings),variant.GetEffectivePrerequisitesDescription(ZetaHtmlEditControl.Code.Html.ImageExpandMode.OnlyXYizeGrowableImagesOrFollowParentExpansionSettings));
        one("Steps",variant.GetEffectiveTestStepsDescriptionRaw(ZetaHtmlEditControl.Code.Html.ImageExpandMode.OnlyXYizeGrowableImagesOrFollowParentExpansionSettings),variant.GetEffectiveTestStepsDescription(ZetaHtmlEditControl.Code.Html.ImageExpandMode.OnlyXYizeGrowableImagesOrFollowParentExpansionSettings));
        one("Expected",variant.GetEffectiveExpectedResultsDescriptionRaw(ZetaHtmlEditControl.Code.Html.ImageExpandMode.OnlyXYizeGrowableImagesOrFollowParentExpansionSettings),variant.GetEffectiveExpectedResultsDescription(ZetaHtmlEditControl.Code.Html.ImageExpandMode.OnlyXYizeGrowableImagesOrFollowParentExpansionSettings));
        var sections=ReusableTestSteps.ReusableTestStepService.CopySections(variant);
        for(int i=0;i<sections.Length;i++){one($"SectionSteps:{i}",sections[i].StepsRaw,sections[i].StepsHtml);one($"SectionExpected:{i}",sections[i].ExpectedRaw,sections[i].ExpectedHtml);}
        // Quick rows are numbered by OrderPosition and then ID so the row index in the name is
        // stable; WriteTexts uses the same ordering to find each cell again. Cells without
        // Markdown have their value HTML-encoded on the HTML side.
        if(variant.TestCase.IsQuick)foreach(var(row,rowIndex)in variant.QuickRows.OrderBy(r=>r.OrderPosition).ThenBy(r=>r.ID).Select((r,i)=>(r,i)))foreach(var cell in row.Cells)one($"Quick:{rowIndex}:{cell.QuickStyleFieldID}",cell.ValueRaw,cell.QuickStyleField?.FieldInfo.AllowMarkdown==true?cell.Value:WebUtility.HtmlEncode(cell.Value),cell.QuickStyleField?.Name??"");
        return result.ToArray();
    }
    static void WriteTexts(ReleaseReviewTransaction tx,TestCaseVariant variant,TestDataText[] texts){
        // Text uses Single, so each field ReadTexts produced must appear exactly once or the call
        // throws.
        TestDataText Text(string name)=>texts.Single(t=>t.Field==name);
        var pre=Text("Prerequisites");var steps=Text("Steps");var exp=Text("Expected");
        var sections=ReusableTestSteps.ReusableTestStepService.CopySections(variant);
        for(int i=0;i<sections.Length;i++){var s=Text($"SectionSteps:{i}");var e=Text($"SectionExpected:{i}");sections[i].StepsRaw=s.Raw;sections[i].StepsHtml=s.Html;sections[i].ExpectedRaw=e.Raw;sections[i].ExpectedHtml=e.Html;}
        // Section copies receive the resolved values and are written back only when the variant
        // has sections.
        if(sections.Length>0)ReusableTestSteps.ReusableTestStepService.WriteSections(tx,"TestCaseVariantID",variant.ID,sections);
        // Setting DataTextMaterialized to 1 stops TemplateSource from borrowing the primary
        // variant's binding for this variant afterwards. Both managed flags become 1 when sections
        // exist and -1 otherwise.
        tx.Execute("UPDATE [TestCaseVariants] SET [DataTextMaterialized]=1,[PrerequisitesDescriptionRaw]=@PR,[PrerequisitesDescription]=@PH,[TestStepsDescriptionRaw]=@SR,[TestStepsDescription]=@SH,[ExpectedResultsDescriptionRaw]=@ER,[ExpectedResultsDescription]=@EH,[ManagedTestSteps]=@Managed,[ManagedExpectedResults]=@Managed WHERE [ID]=@ID",("@ID",variant.ID),("@PR",pre.Raw),("@PH",pre.Html),("@SR",steps.Raw),("@SH",steps.Html),("@ER",exp.Raw),("@EH",exp.Html),("@Managed",sections.Length>0?1:-1));
        if(!variant.TestCase.IsQuick)return;
        // Uses the same ordering as ReadTexts; a cell whose field allows Markdown stores the
        // resolved HTML as its value, any other cell stores the raw text.
        foreach(var(row,rowIndex)in variant.QuickRows.OrderBy(r=>r.OrderPosition).ThenBy(r=>r.ID).Select((r,i)=>(r,i)))foreach(var cell in row.Cells){var t=Text($"Quick:{rowIndex}:{cell.QuickStyleFieldID}");cell.ValueRaw=t.Raw;cell.Value=cell.QuickStyleField?.FieldInfo.AllowMarkdown==true?t.Html:t.Raw;cell.Store();}
    }
    /// <summary>
    /// Loads every permitted set with all its rows; sets on units the user cannot read are skipped
    /// rather than raising Forbidden.
    /// </summary>
    public TestDataSet[] List(){using var tx=Begin();return Rows(tx,"SELECT * FROM [TestDataSets] ORDER BY [Name]").Where(r=>Allowed(tx,Convert.ToInt32(r["TestUnitID"]),false)).Select(r=>Read(tx,r)).ToArray();}
    public TestDataSet Get(Guid id){using var tx=Begin();return Get(tx,id,false);}
    /// <summary>
    /// A missing set is NotFound before permission is checked; write selects read or write
    /// permission on the owning unit.
    /// </summary>
    TestDataSet Get(ReleaseReviewTransaction tx,Guid id,bool write){
        var row=Rows(tx,"SELECT * FROM [TestDataSets] WHERE [ID]=@ID",("@ID",id.ToString("D"))).SingleOrDefault()??throw Error("NotFound");
        CheckOwner(tx,Convert.ToInt32(row["TestUnitID"]),write);return Read(tx,row);
    }
    /// <summary>
    /// ID and Revision are stored as strings; rows load in Position order, which Save assigns from
    /// the array index.
    /// </summary>
    static TestDataSet Read(ReleaseReviewTransaction tx,DataRow row){
        var data=new TestDataSet{Id=Guid.Parse((string)row["ID"]),TestUnitId=Convert.ToInt32(row["TestUnitID"]),Name=(string)row["Name"],Revision=(string)row["Revision"],
            Columns=JsonConvert.DeserializeObject<string[]>((string)row["ColumnsJson"])!,
            Rows=Rows(tx,"SELECT * FROM [TestDataRows] WHERE [DataSetID]=@ID ORDER BY [Position]",("@ID",row["ID"])).Select(r=>new TestDataRow{Id=Guid.Parse((string)r["ID"]),Values=JsonConvert.DeserializeObject<string[]>((string)r["ValuesJson"])!}).ToArray()};
        return data;
    }
    public TestDataSet Save(TestDataSet data,string expectedRevision){
        // The JSON round trip makes a private copy, so the id, name and revision changes below
        // leave the caller's object alone.
        Validate(data);data=JsonConvert.DeserializeObject<TestDataSet>(JsonConvert.SerializeObject(data))!;
        // Requires write permission on the target owner; for an existing set, Get below also
        // requires write permission on the current owner, so moving a set needs both.
        using var tx=Begin();CheckOwner(tx,data.TestUnitId,true);
        var current=data.Id==Guid.Empty?null:Get(tx,data.Id,true);
        // A new set, with an empty id, must arrive with an empty expected revision; an existing
        // one must arrive with its current revision, otherwise Conflict.
        if((current?.Revision??"")!=expectedRevision)throw Error("Conflict");
        // Rows dropped by this save must not be bound by any variant, otherwise InUse.
        if(current!=null)foreach(var id in current.Rows.Select(r=>r.Id).Except(data.Rows.Select(r=>r.Id)).ToArray())CheckUnreferenced(tx,data.Id,id);
        // Every save issues a fresh 32-hex-digit revision, so revisions and fingerprints held by
        // clients no longer match.
        data.Id=current?.Id??Guid.NewGuid();data.Name=data.Name.Trim();data.Revision=Guid.NewGuid().ToString("N");
        // Validated again because the assigned id, the trimmed name and the new revision change
        // the serialized size that the byte limit measures.
        Validate(data);
        tx.Execute(current==null?"INSERT INTO [TestDataSets] ([ID],[TestUnitID],[Name],[Revision],[ColumnsJson]) VALUES (@ID,@Owner,@Name,@Revision,@Columns)":"UPDATE [TestDataSets] SET [TestUnitID]=@Owner,[Name]=@Name,[Revision]=@Revision,[ColumnsJson]=@Columns WHERE [ID]=@ID",("@ID",data.Id.ToString("D")),("@Owner",data.TestUnitId),("@Name",data.Name),("@Revision",data.Revision),("@Columns",JsonConvert.SerializeObject(data.Columns)));
        tx.Execute("DELETE FROM [TestDataRows] WHERE [DataSetID]=@ID",("@ID",data.Id.ToString("D")));
        // Rows are replaced wholesale but keep their ids from the input, so existing bindings
        // still find their row; Position records the array order.
        for(int i=0;i<data.Rows.Length;i++)tx.Execute("INSERT INTO [TestDataRows] ([DataSetID],[ID],[Position],[ValuesJson]) VALUES (@Set,@ID,@Position,@Values)",("@Set",data.Id.ToString("D")),("@ID",data.Rows[i].Id.ToString("D")),("@Position",i),("@Values",JsonConvert.SerializeObject(data.Rows[i].Values)));
        tx.Commit();return data;
    }
    /// <summary>
    /// Requires write permission, a matching revision and no binding to any of the set's rows; rows
    /// are deleted before the set.
    /// </summary>
    public void Delete(Guid id,string expectedRevision){using var tx=Begin();if(Get(tx,id,true).Revision!=expectedRevision)throw Error("Conflict");CheckUnreferenced(tx,id,null);tx.Execute("DELETE FROM [TestDataRows] WHERE [DataSetID]=@ID",("@ID",id.ToString("D")));tx.Execute("DELETE FROM [TestDataSets] WHERE [ID]=@ID",("@ID",id.ToString("D")));tx.Commit();}
    /// <summary>
    /// With a row id, only bindings to that row are counted; with null, any binding to the set
    /// counts.
    /// </summary>
    static void CheckUnreferenced(ReleaseReviewTransaction tx,Guid id,Guid? row){if(Convert.ToInt32(tx.Value("SELECT COUNT(*) FROM [TestCaseVariants] WHERE [DataBindingSetID]=@ID"+(row!=null?" AND [DataBindingRowID]=@Row":""),("@ID",id.ToString("D")),("@Row",row?.ToString("D"))))!=0)throw Error("InUse");}
    public static void Validate(TestDataSet data){
        // Any failed rule gives Invalid: the name is non-blank and at most 200 characters, and the
        // owner id is positive. There are 1 to 30 columns, each a letter followed by up to 63
        // letters, digits or underscores, unique ignoring case. There are at most 1000 rows with
        // unique non-empty ids and one non-null value of at most 32767 characters per column, and
        // the whole JSON is at most 2 MiB. Example: Login_2 passes; 2nd fails, and so do Login and
        // LOGIN together.
        if(data==null||string.IsNullOrWhiteSpace(data.Name)||data.Name.Length>200||data.TestUnitId<=0||data.Columns==null||data.Columns.Length is<1 or>MaximumColumns||data.Columns.Any(c=>c==null||!Regex.IsMatch(c,@"\A[A-Za-z][A-Za-z0-9_]{0,63}\z"))||data.Columns.Distinct(StringComparer.OrdinalIgnoreCase).Count()!=data.Columns.Length||data.Rows==null||data.Rows.Length>MaximumRows||data.Rows.Any(r=>r==null||r.Id==Guid.Empty||r.Values==null||r.Values.Length!=data.Columns.Length||r.Values.Any(v=>v==null||v.Length>MaximumCellLength))||data.Rows.Select(r=>r.Id).Distinct().Count()!=data.Rows.Length||Encoding.UTF8.GetByteCount(JsonConvert.SerializeObject(data))>MaximumPayloadBytes)throw Error("Invalid");
    }
    /// <summary>
    /// Requires the TestDataSets table, otherwise UpgradeRequired, then locks nine tables in a
    /// fixed order. Where TryLockVistaTable fails, a COUNT with TABLOCK and HOLDLOCK takes a shared
    /// table lock that is held until the transaction ends.
    /// </summary>
    ReleaseReviewTransaction Begin() { if(user==null||user.ID<=0||user.Project!=project)throw Error("Forbidden"); if(!project.DataQuerier.ContainsTable("TestDataSets"))throw Error("UpgradeRequired");var tx=new ReleaseReviewTransaction(project);try{foreach(var t in new[]{"Users","UserGroups","UserMemberships","ObjectPermissions","TestSuits","TestCases","TestCaseVariants","TestDataSets","TestDataRows"}){if(!tx.TryLockVistaTable(t))tx.Value("SELECT COUNT(*) FROM ["+t+"] WITH (TABLOCK,HOLDLOCK)");}
        // The active flag is read inside the locked transaction, and a missing or null flag counts
        // as inactive. If any step fails, the transaction is disposed, and a failing dispose is
        // reported together with the first error.
        object? active=tx.Value("SELECT [IsActive] FROM [Users] WHERE [ID]=@ID",("@ID",user.ID));if(active==null||active==DBNull.Value||!Convert.ToBoolean(active))throw Error("Forbidden");project.DataQuerier.CacheManager.InvalidateData();return tx;
        }catch(Exception ex){try{tx.Dispose();}catch(Exception disposeEx){throw new AggregateException("Test data transaction cleanup failed.",ex,disposeEx);}throw;}
    }
    /// <summary>
    /// Allowed is false when the owning test unit no longer exists; CheckOwner turns false into
    /// Forbidden.
    /// </summary>
    bool Allowed(ReleaseReviewTransaction tx,int owner,bool write){var unit=project.TestUnitManager.GetTestUnitByID(owner);return unit!=null&&project.ObjectPermissionManager.HasReusableStepPermission(tx,user,unit,write);}void CheckOwner(ReleaseReviewTransaction tx,int owner,bool write){if(!Allowed(tx,owner,write))throw Error("Forbidden");}
    /// <summary>
    /// The variant is reloaded before the check, so permission and later text reads use its current
    /// state; a missing variant is NotFound, and a missing test case or a lacking permission is
    /// Forbidden.
    /// </summary>
    TestCaseVariant Variant(ReleaseReviewTransaction tx,int id,bool write){var variant=project.TestCaseManager.GetTestCaseVariantByID(id)??throw Error("NotFound");variant.Reload();if(variant.TestCase==null||!project.ObjectPermissionManager.HasReusableStepPermission(tx,user,variant.TestCase,write))throw Error("Forbidden");return variant;}
    /// <summary>
    /// Null parameter values become DBNull, so cleared binding columns reach the database as NULL.
    /// </summary>
    static DataRow[] Rows(ReleaseReviewTransaction tx,string sql,params (string Name,object? Value)[] args)=>tx.Querier.ExecuteTable(sql,tx.Querier.CreateParameterCollection(args.Select(p=>((IAdoNetParameterCreator)tx.Querier).CreateParameter(p.Name,p.Value??DBNull.Value)).ToArray())).AsEnumerable().ToArray();
    /// <summary>
    /// Like List but reads only ids and names without loading rows, with ties on name ordered by
    /// id.
    /// </summary>
    public IReadOnlyList<(Guid Id,string Name)> ListNames() { using var transaction=Begin(); return Rows(transaction,"SELECT [ID],[Name],[TestUnitID] FROM [TestDataSets] ORDER BY [Name],[ID]").Where(row=>Allowed(transaction,Convert.ToInt32(row["TestUnitID"]),false)).Select(row=>(Guid.Parse((string)row["ID"]),(string)row["Name"])).ToArray(); }

    public TestDataBindingSnapshot[] PrepareRunRows(TestPlansAndRuns.PlannedTestCases.PlannedTestCaseVariant source,TestRunDataRowSelection selection){
        // Checked before any transaction: the same project, a positive id matching the selection,
        // a non-empty data set id and revision, and 1 to 30 distinct non-empty row ids.
        if(source.Project!=project||source.ID<=0||source.ID!=selection.PlannedVariantId||selection.DataSetId==Guid.Empty||string.IsNullOrEmpty(selection.ExpectedRevision)||selection.RowIds==null||selection.RowIds.Length is <=0 or>MaximumRunRows||selection.RowIds.Any(id=>id==Guid.Empty)||selection.RowIds.Distinct().Count()!=selection.RowIds.Length)throw Error("Invalid");
        using var tx=Begin();var variant=project.TestRunManager.GetPlannedTestCaseVariantByID(source.ID)??throw Error("NotFound");
        // Only planned cases in a template context are accepted; any other case is reported as
        // NotFound.
        var planned=variant.PlannedTestCase;if(planned==null||!planned.IsTemplateContext)throw Error("NotFound");
        if(!new TestPlansAndRuns.PlannedTestCases.PlannedTestCaseTreeController(project,user).CanViewPlannedTestCase(planned))throw Error("Forbidden");
        // Ordinal revision compare; any save since the selection gives Conflict.
        var data=Get(tx,selection.DataSetId,false);if(!string.Equals(data.Revision,selection.ExpectedRevision,StringComparison.Ordinal))throw Error("Conflict");
        // Rows keep the data set's order, not the selection's, and carry their 1-based position.
        // Example: selecting the rows at positions 3 and 1 yields ordinals 1 then 3. A selected id
        // missing from the set gives NotFound.
        var selected=selection.RowIds.ToHashSet();var rows=data.Rows.Select((row,index)=>(row,ordinal:index+1)).Where(item=>selected.Contains(item.row.Id)).ToArray();if(rows.Length!=selected.Count)throw Error("NotFound");
        var texts=ReadRunTexts(variant);long totalBytes=0;var snapshots=new List<TestDataBindingSnapshot>(rows.Length);
        // Adds each component's JSON size plus one to a total across all rows, and throws Invalid
        // above 2 MiB; each snapshot is counted before its texts are attached.
        void countState(object component){totalBytes+=Encoding.UTF8.GetByteCount(JsonConvert.SerializeObject(component))+1;if(totalBytes>MaximumPayloadBytes)throw Error("Invalid");}
        foreach(var(row,ordinal)in rows){
            var values=data.Columns.Select((key,index)=>(key,value:row.Values[index])).ToDictionary(item=>item.key,item=>item.value,StringComparer.Ordinal);
            var snapshot=new TestDataBindingSnapshot{DataSetId=data.Id,RowId=row.Id,DataSetRevision=data.Revision,DataSetName=data.Name,ExecutionRowOrdinal=ordinal,Columns=data.Columns,Values=row.Values};countState(snapshot);
            var resolved=new List<TestDataText>(texts.Length);var diagnostics=new List<string>();
            // Each row resolves fresh copies, so the shared templates stay unchanged between rows;
            // any diagnostic throws InvalidToken at once.
            foreach(var(text,quick,markdown)in texts){var carrier=new TestDataText{Field=text.Field,DisplayName=text.DisplayName,TemplateRaw=text.TemplateRaw,TemplateHtml=text.TemplateHtml};ResolveBindingText(carrier,values,quick,markdown,diagnostics);if(diagnostics.Count>0)throw Error("InvalidToken");countState(carrier);resolved.Add(carrier);}
            snapshot.Texts=resolved.ToArray();snapshots.Add(snapshot);
        }
        return snapshots.ToArray();
    }

    (TestDataText Text,bool Quick,bool Markdown)[] ReadRunTexts(TestPlansAndRuns.PlannedTestCases.PlannedTestCaseVariant source){
        // Unlike ReadTexts, an accepted rebase replaces the whole text, and each entry carries its
        // quick and Markdown flags for PrepareRunRows; non-quick texts follow the project editor
        // mode.
        var result=new List<(TestDataText,bool,bool)>();
        void one(string field,string raw,string html,bool quick=false,bool markdown=false){
            var text=new TestDataText{Field=field,TemplateRaw=raw??"",TemplateHtml=html??"",Raw=raw??"",Html=html??""};
            var source_=source.DataBinding?.Texts.FirstOrDefault(item=>item.Field==field);
            if(source_!=null&&TestDataBindingCopy.TryRebase(source_,text,out var rebased))text=rebased;
            result.Add((text,quick,quick?markdown:project.Settings.TextEditorMode==Projects.Settings.TextEditorMode.Markdown));
        }
        one("Prerequisites",source.GetEffectiveTestCasePrerequisitesDescriptionRaw(ZetaHtmlEditControl.Code.Html.ImageExpandMode.OnlyXYizeGrowableImagesOrFollowParentExpansionSettings),source.GetEffectiveTestCasePrerequisitesDescription(ZetaHtmlEditControl.Code.Html.ImageExpandMode.OnlyXYizeGrowableImagesOrFollowParentExpansionSettings));
        one("Steps",source.GetEffectiveTestCaseTestStepsDescriptionRaw(ZetaHtmlEditControl.Code.Html.ImageExpandMode.OnlyXYizeGrowableImagesOrFollowParentExpansionSettings),source.GetEffectiveTestCaseTestStepsDescription(ZetaHtmlEditControl.Code.Html.ImageExpandMode.OnlyXYizeGrowableImagesOrFollowParentExpansionSettings));
        one("Expected",source.GetEffectiveTestCaseExpectedResultsDescriptionRaw(ZetaHtmlEditControl.Code.Html.ImageExpandMode.OnlyXYizeGrowableImagesOrFollowParentExpansionSettings),source.GetEffectiveTestCaseExpectedResultsDescription(ZetaHtmlEditControl.Code.Html.ImageExpandMode.OnlyXYizeGrowableImagesOrFollowParentExpansionSettings));
        var sections=ReusableTestSteps.ReusableTestStepService.CopySections(source);
        for(int i=0;i<sections.Length;i++){
            one($"SectionSteps:{i}",sections[i].StepsRaw,sections[i].StepsHtml);one($"SectionExpected:{i}",sections[i].ExpectedRaw,sections[i].ExpectedHtml);
        }
        // Quick rows keep the order PlannedQuickRows gives, without re-sorting, and a null raw
        // value falls back to the cell's value.
        if(source.PlannedTestCase?.IsQuick==true)foreach(var(row,rowIndex)in source.PlannedQuickRows.Select((row,index)=>(row,index)))foreach(var cell in row.PlannedCells){var markdown=cell.QuickStyleField?.FieldInfo.AllowMarkdown==true;one($"Quick:{rowIndex}:{cell.QuickStyleFieldID}",cell.ValueRaw??cell.Value,markdown?cell.Value:WebUtility.HtmlEncode(cell.Value),true,markdown);}
        return result.ToArray();
    }

    /// <summary>
    /// Refuses to delete a test unit when it or any of its descendants owns a data set; does
    /// nothing on projects without the table.
    /// </summary>
    internal static void CheckCanDeleteOwner(TestUnit unit){if(!unit.Project.DataQuerier.ContainsTable("TestDataSets"))return;var ids=unit.Project.TestUnitManager.GetChildTestUnitsDeepFlat(unit).Select(u=>u.ID).Append(unit.ID).Distinct();if(Convert.ToInt32(unit.Project.DataQuerier.ExecuteValue("SELECT COUNT(*) FROM [TestDataSets] WHERE [TestUnitID] IN ("+string.Join(",",ids)+")"))>0)throw Error("InUse");}
    /// <summary>
    /// SHA-256 of the JSON form as 64 uppercase hex characters, so equal fingerprints need
    /// identical serializations, property order included.
    /// </summary>
    internal static string Hash(object value)=>Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value))));
    /// <summary>
    /// Error codes are plain strings: NotFound, Conflict, Forbidden, InUse, Invalid, InvalidToken
    /// and UpgradeRequired.
    /// </summary>
    internal static TestDataException Error(string code)=>new(code);
}
