/*
 * Imports the variant definitions and file assets of a portable standard item into a project, and
 * reports which test case revisions an import produced. Definitions are compared after each
 * embedded image name is replaced by a hash of its bytes, so only real content changes count.
 * Missing variants and values are created and a source-to-target value ID map is returned. Assets
 * are checked against project limits, then copied to a pending file that is moved into place, with
 * rollback cleanup registered on the shared transaction. Import receipts are read back from
 * project-scoped settings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.Json;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Runtime.Code.BusinessLogic.StandardsImport
{
    using Path = System.IO.Path;
    public static partial class ProjectStandardImportService
    {
        /// <summary>
        /// The name check is case-sensitive, while WriteDefinitions matches names ignoring case.
        /// The raw and HTML descriptions are then compared in turn, each after image normalization
        /// on both sides.
        /// </summary>
        private static bool DefinitionMatches(TestVariant target, LibraryBaselineVariantDefinition definition, PortableItem source)
        {
            if (target.Name!=definition.Name) return false;
            var raw=target.GetDescriptionRaw(default);
            // The target side hashes image files on disk for this variant. The source side looks
            // up the stored asset hash by the definition's ID.
            if (NormalizeDefinitionImages(raw,target,null,null)!=
                NormalizeDefinitionImages(definition.DescriptionRaw,null,source,definition.ID)) return false;
            var html=target.GetDescription(default);
            return NormalizeDefinitionImages(html,target,null,null)==
                NormalizeDefinitionImages(definition.DescriptionHtml,null,source,definition.ID);
        }
        private static string NormalizeDefinitionImages(string text,TestVariant target,PortableItem source,int? sourceId)
        {
            // Each image name is handled once, ignoring case. An image found on neither side
            // becomes "missing" on both sides, so the two texts still compare equal.
            foreach(var name in HtmlConversionHelper.GetContainedImageFileNames(text).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                // SingleOrDefault throws when two source assets share the same kind, context and
                // file name.
                var hash=target==null
                    ?source.Item.Assets.SingleOrDefault(a=>a.Kind=="definition-inline"&&
                        a.Context=="TestVariants:"+sourceId&&a.FileName.Equals(name,StringComparison.OrdinalIgnoreCase))?.ContentHash??"missing"
                    :(File.Exists(SafeAssetPath(Path.Combine(target.Project.BaseFolderPath.FullName,"Attachments","HtmlImages","TestVariant"),name))
                        ?TestCaseVersionService.Hash(File.ReadAllBytes(SafeAssetPath(Path.Combine(target.Project.BaseFolderPath.FullName,"Attachments","HtmlImages","TestVariant"),name))):"missing");
                text=RenameImageText(text,name,hash);
            }
            return text;
        }
        /// <summary>
        /// Returns a map from source variant value IDs to target value IDs. A variant that already
        /// exists by name keeps its description. Only a newly created variant gets the description,
        /// order and inline images.
        /// </summary>
        private static Dictionary<int,int> WriteDefinitions(Project target,ReleaseReviewTransaction tx,PortableItem source,Guid operation)
        {
            var mapping=new Dictionary<int,int>();
            foreach(var definition in source.Content.VariantDefinitions)
            {
                // SingleOrDefault throws if two target variants have the same name ignoring case.
                var existing=target.TestVariantManager.GetAllTestVariants().SingleOrDefault(d=>d.Name.Equals(definition.Name,StringComparison.OrdinalIgnoreCase));
                if(existing==null)
                {
                    existing=target.TestVariantManager.CreateNewTestVariant();
                    existing.Name=definition.Name;
                    var raw=definition.DescriptionRaw; var html=definition.DescriptionHtml;
                    // Each inline image of this definition is copied under HtmlImages/TestVariant,
                    // and its source file name is swapped for the new name in both the raw and
                    // HTML text.
                    foreach(var asset in source.Item.Assets.Where(a=>a.Kind=="definition-inline"&&a.Context=="TestVariants:"+definition.ID))
                    {
                        var file=CopyAssetFile(target,tx,source,asset,operation,"HtmlImages/TestVariant");
                        raw=RenameImageText(raw,asset.FileName,file);html=RenameImageText(html,asset.FileName,file);
                    }
                    existing.DescriptionRaw=raw;existing.Description=html;
                    existing.OrderPosition=definition.OrderPosition;existing.Store();
                }
                foreach(var value in definition.Values)
                {
                    var existingValue=existing.Values.SingleOrDefault(v=>v.Name.Equals(value.Name,StringComparison.OrdinalIgnoreCase));
                    if(existingValue==null)
                    {
                        existingValue=target.TestVariantManager.CreateNewTestVariantValue();
                        existingValue.TestVariant=existing;existingValue.Name=value.Name;
                        existingValue.OrderPosition=value.OrderPosition;existingValue.Store();
                    }
                    // Add throws if the source lists the same value ID twice.
                    mapping.Add(value.ID,existingValue.ID);
                }
            }
            return mapping;
        }
        /// <summary>
        /// The current side is an empty snapshot when there is no target case yet, so every filled
        /// field of the proposal shows up as a difference.
        /// </summary>
        private static ProjectStandardImportFieldDifference[] PreviewDifferences(
            PortableItem source,ProjectStandardImportRequest request,TestCase target)
        {
            var proposed=MaterializedSnapshot(source,request);
            var current=target==null?new TestCaseVersionSnapshot():TestCaseVersionService.Snapshot(target);
            var differences=new List<ProjectStandardImportFieldDifference>();
            // Records the whole before and after values when they differ.
            void V(string name,string before,string after){if(before!=after)differences.Add(new ProjectStandardImportFieldDifference(name,before,after));}
            // Trims the common prefix and suffix and keeps up to 80 characters of context on each
            // side. Example: 1000-character texts differing only at index 500 give p=500,
            // bs=asx=501 and s=420, so 161 characters are shown per side.
            void T(string name,string before,string after)
            {
                if(before==after)return;
                int p=0;while(p<before.Length&&p<after.Length&&before[p]==after[p])p++;
                int bs=before.Length,asx=after.Length;while(bs>p&&asx>p&&before[bs-1]==after[asx-1]){bs--;asx--;}
                int s=Math.Max(0,p-80);int be=Math.Min(before.Length,bs+80);int ae=Math.Min(after.Length,asx+80);
                differences.Add(new ProjectStandardImportFieldDifference(name,before[s..be],after[s..ae]));
            }
            // One block per variant, made of its title and effective raw prerequisites, steps and
            // expected text, with blocks separated by blank lines.
            string Texts(TestCaseVersionSnapshot value)=>string.Join("\n\n",value.Variants.Select(v=>string.Join("\n",v.Title,v.EffectivePrerequisitesRaw,v.EffectiveStepsRaw,v.EffectiveExpectedRaw)));
            V("Title",current.Title,proposed.Title);T("Description",current.DescriptionRaw,proposed.DescriptionRaw);
            V("DurationSeconds",current.EstimatedDurationSeconds.ToString(),proposed.EstimatedDurationSeconds.ToString());
            T("VariantTexts",Texts(current),Texts(proposed));
            V("Variants",current.Variants.Length.ToString(),proposed.Variants.Length.ToString());
            // Names are joined in listing order, so the same set listed in a different order still
            // counts as a difference.
            V("Attachments",target==null?"":string.Join("\n",target.Attachments.Select(a=>a.UserReadableName)),
                string.Join("\n",source.Item.Assets.Where(a=>a.Kind=="attachment").Select(a=>a.DisplayName)));
            V("Tags",string.Join("\n",current.Tags),string.Join("\n",proposed.Tags));
            // The two serializations are compared first. Only when they differ is the
            // three-argument form built for display.
            var currentAttributes=TestCaseVersionService.Serialize(current,true);
            var proposedAttributes=TestCaseVersionService.Serialize(proposed,false);
            if(currentAttributes!=proposedAttributes)
                differences.Add(new ProjectStandardImportFieldDifference(
                    "Attributes",TestCaseVersionService.Serialize(current,true,true),TestCaseVersionService.Serialize(proposed,false,true)));
            return differences.ToArray();
        }
        /// <summary>
        /// Appends blocker codes instead of throwing. A code is added again for each offending
        /// asset.
        /// </summary>
        private static void ValidateAssets(Project project,PortableItem source,List<string> blockers)
        {
            // Inline images are referenced by file name, so two same-named inline assets with
            // different hashes cannot be resolved.
            if(source.Item.Assets.Where(a=>a.Kind=="inline").GroupBy(a=>a.FileName,StringComparer.OrdinalIgnoreCase).Any(group=>group.Select(a=>a.ContentHash).Distinct().Count()>1))blockers.Add("AssetReferenceAmbiguous");
            foreach(var asset in source.Item.Assets)
            {
                // A limit of zero or less means no limit. The check uses long arithmetic, so 5 MB
                // allows 5,242,880 bytes.
                if(project.Settings.MaxAttachmentSizeMB>0&&asset.Length>project.Settings.MaxAttachmentSizeMB*1024L*1024L)blockers.Add("AssetSizeNotAllowed");
                var extension=Path.GetExtension(asset.FileName).TrimStart('.');
                var allowed=project.Settings.AllowedAttachmentExtensions;
                // Entries such as "*.png", ".png" or " png" all match "png". An empty list allows
                // every extension.
                if(allowed.Length>0&&!allowed.Any(e=>e.Trim().TrimStart('*','.').Equals(extension,StringComparison.OrdinalIgnoreCase)))
                    blockers.Add("AssetExtensionNotAllowed");
                // Every non-attachment kind, including definition images, must be png, jpg or
                // jpeg.
                if(asset.Kind!="attachment"&&
                    extension.ToLowerInvariant() is not("png"or"jpg"or"jpeg"))
                    blockers.Add("InlineImageNotPortable");
            }
        }
        /// <summary>
        /// Replaces the case's attachments with those of the source. The snapshot is edited in
        /// place so its image references point at the newly written files.
        /// </summary>
        private static void CopyAssets(Project project,ReleaseReviewTransaction tx,TestCase item,PortableItem source,
            TestCaseVersionSnapshot snapshot,Guid operation)
        {
            // Rows flagged as dynamically linked are kept. A null flag counts as not linked.
            tx.Execute("DELETE FROM [Attachments] WHERE [ObjectType]='TestCases' AND [ObjectID]=@ID AND ([IsDynamicallyLinked] IS NULL OR [IsDynamicallyLinked]=@No)",
                ("@ID",item.ID),("@No",false));
            var copied=new Dictionary<string,string>(StringComparer.OrdinalIgnoreCase);
            foreach(var asset in source.Item.Assets)
            {
                // Definition images are written by WriteDefinitions.
                if(asset.Kind=="definition-inline")continue;
                // Later inline assets with a name already copied reuse the first copy instead of
                // writing another file.
                if(asset.Kind=="inline"&&copied.TryGetValue(asset.FileName,out var copiedInline))
                {
                    RenameImage(snapshot,asset.FileName,copiedInline);
                    continue;
                }
                var name=CopyAssetFile(project,tx,source,asset,operation,
                    asset.Kind=="inline"?"HtmlImages/TestCase":asset.Kind=="attribute-inline"?"HtmlImages/Attribute":"TestCases");
                if(asset.Kind=="inline")
                {
                    copied.Add(asset.FileName,name);
                    RenameImage(snapshot,asset.FileName,name);
                    continue;
                }
                if(asset.Kind=="attribute-inline")
                {
                    // An attribute image only rewrites attributes whose SourceAttributeID matches
                    // the asset's context.
                    foreach(var attribute in SnapshotAttributes(snapshot).Where(a=>asset.Context=="Attributes:"+a.SourceAttributeID))
                        attribute.Value=RenameImageText(attribute.Value,asset.FileName,name);
                    continue;
                }
                // The bytes are already on disk under the generated name, so the record is stored
                // with empty content.
                var attachment=project.AttachmentManager.CreateNewAttachment();
                attachment.Parent=item;attachment.FileName=name;attachment.UserReadableName=asset.DisplayName;
                attachment.Remarks=asset.Remarks;attachment.Type=(SybeNix.Runtime.Code.BusinessLogic.Attachments.AttachmentType)asset.AttachmentType;
                attachment.Content=Array.Empty<byte>();attachment.Store();
            }
        }
        private static string CopyAssetFile(Project project,ReleaseReviewTransaction tx,PortableItem source,
            LibraryBaselineAsset asset,Guid operation,string relativeDirectory)
        {
            // The name is built from the operation, the source item and a hash of the asset ID, so
            // the same asset in the same operation always gets the same name.
            var name=$"garravio-standard-{operation:N}-{source.UniqueId:N}-{Hash(asset.ID)[..12]}{Path.GetExtension(asset.FileName).ToLowerInvariant()}";
            var directory=Path.Combine(project.BaseFolderPath.FullName,"Attachments",relativeDirectory);
            var path=SafeAssetPath(directory,name);var pending=SafeAssetPath(directory,name+".pending");
            // When RecoverAssetFile returns true, no new write happens and only deletion of the
            // final file is registered for rollback.
            if(RecoverAssetFile(project,tx,path,pending,source.Bytes[asset.ID]))
            {
                tx.OnRollback(()=>{ if(File.Exists(path))File.Delete(path); });
                return name;
            }
            Directory.CreateDirectory(directory);
            var ownsPending=false;var ownsFinal=false;
            // The rollback is registered before writing, and the flags limit it to files this call
            // created. A pending file that already existed makes CreateNew throw before
            // ownsPending is set, so that file is left alone.
            tx.OnRollback(()=>{
                if(ownsPending&&File.Exists(pending))File.Delete(pending);
                if(ownsFinal&&File.Exists(path))File.Delete(path);
            });
            using(var stream=new FileStream(pending,FileMode.CreateNew,FileAccess.Write,FileShare.None))
            {
                // Flush(true) pushes the bytes to disk before the move makes the file visible
                // under its final name.
                ownsPending=true;stream.Write(source.Bytes[asset.ID]);stream.Flush(true);
            }
            // Without an overwrite flag, Move throws if the final file already exists.
            File.Move(pending,path);
            ownsPending=false;ownsFinal=true;
            return name;
        }
        /// <summary>
        /// Rejects a name that has directory parts or resolves outside the directory. For
        /// "../x.png", GetFileName returns "x.png", which differs from the name, so it throws.
        /// </summary>
        private static string SafeAssetPath(string directory,string name)
        {
            // The trailing separator stops a sibling folder such as "Attachments2" from passing
            // the prefix check for "Attachments".
            var root=Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar)+Path.DirectorySeparatorChar;
            var path=Path.GetFullPath(Path.Combine(directory,name));
            if(Path.GetFileName(name)!=name||!path.StartsWith(root,StringComparison.OrdinalIgnoreCase))
                throw Error("AssetNameInvalid");
            return path;
        }
        /// <summary>
        /// Returns the IDs of the given revisions that a stored import receipt records as created
        /// or updated for this test case.
        /// </summary>
        public static IReadOnlySet<string> TakenOverRevisions(Project target,User user,int testCaseID,
            IReadOnlyList<TestCaseRevision> revisions)
        {
            var checkedCase=TestCaseVersionService.Check(target,user,testCaseID);
            using var tx=new ReleaseReviewTransaction(target);RequireActor(target,user,tx);
            var current=ReadCase(target,tx,testCaseID);
            // The case must still exist, keep the unique ID that was checked, and be readable by
            // the user.
            if(current==null||current.UniqueID!=checkedCase.UniqueID||!CanRead(target,user,tx,current))throw Error("Forbidden");
            var byReceipt=new Dictionary<string,List<TestCaseRevision>>(StringComparer.Ordinal);
            foreach(var revision in revisions)
            {
                // Revisions of other cases, or with an operation ID that is not a GUID, are
                // ignored. The rest are grouped by their receipt key.
                if(revision.TestCaseID!=testCaseID||!Guid.TryParse(revision.OperationID,out var operation))continue;
                var key=ReceiptKey(operation);
                if(!byReceipt.TryGetValue(key,out var list))byReceipt.Add(key,list=new List<TestCaseRevision>());
                list.Add(revision);
            }
            var taken=new HashSet<string>(StringComparer.Ordinal);
            // A missing, unparsable or empty installation ID gives an empty result.
            if(!Guid.TryParse(tx.ReadGlobalSetting(target,"UniqueID")as string,out var installation)||installation==Guid.Empty)return taken;
            // Keys are queried in batches of 100 as parameters @K0 to @K99, which bounds the size
            // of each IN list.
            foreach(var keys in byReceipt.Keys.Chunk(100))
            {
                var parameters=keys.Select((key,index)=>("@K"+index,(object)key)).ToList();
                var sql="SELECT [Name],[Value] FROM [Settings] WHERE [Scope]=@Scope AND [ScopeElementID]=@Project AND [Name] IN (" +string.Join(",",parameters.Select(parameter=>parameter.Item1))+ ")";
                parameters.AddRange([("@Scope",Scope),("@Project",target.ID)]);
                foreach(var row in TestCaseVersionService.Rows(target,sql,parameters.ToArray()))
                {
                    var key=TestCaseVersionService.Str(row,"Name");if(!byReceipt.TryGetValue(key,out var revisionsForReceipt))continue;
                    ReceiptRecord state;
                    // A receipt that fails to decode with StateInvalid is logged and skipped.
                    // Other exceptions propagate.
                    try{ state=DecodeState<ReceiptRecord>(TestCaseVersionService.Str(row,"Value")); }
                    catch(ProjectStandardImportException ex) when(ex.Code=="StateInvalid")
                    { LogCentral.Current.Warn(ex,$"Could not classify a standard adoption for test case {testCaseID}.");continue; }
                    // A receipt only counts if it is version 1, was written for this installation,
                    // has items, and its own operation gives the same key as the setting name.
                    if(state.Version!=1||state.TargetProject!=installation||state.Receipt?.Items==null||ReceiptKey(state.Receipt.OperationId)!=key)continue;
                    // A revision is taken over when some receipt item matches the case ID, its
                    // unique ID and the revision ID, with status created or updated.
                    foreach(var revision in revisionsForReceipt)
                        if(state.Receipt.Items.Any(receipt=>receipt.TestCaseId==testCaseID&&receipt.TestCaseUniqueId==current.UniqueID&&
                            receipt.RevisionId==revision.ID&&receipt.Status is "created" or "updated"))taken.Add(revision.ID);
                }
            }
            return taken;
        }
    }
}
