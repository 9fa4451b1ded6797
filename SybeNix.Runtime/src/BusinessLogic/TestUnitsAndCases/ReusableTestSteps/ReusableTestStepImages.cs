/*
 * Copies every image referenced by a reusable step section's HTML from a source image folder into
 * a destination folder under a fresh name, then rewrites the section's raw and HTML text to point
 * at the new names. Each created file is tracked, and Dispose deletes them unless Commit ran
 * first. Commit also registers a rollback callback on the current release-review transaction, if
 * there is one, so a later rollback still removes the copies. Callers therefore copy, save, and
 * commit before disposing.
 */
# nullable disable
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.ReusableTestSteps;
using Path = System.IO.Path;

/// <summary>Copies inline images into their final folder before publication and removes copies if the save fails.</summary>
internal sealed class ReusableTestStepImages : IDisposable
{
  private readonly string sourceFolder;
  private readonly string destinationFolder;
  /// <summary>
  /// Every path this instance wrote, including the temporary .tmp name recorded before copying, so
  /// Dispose can remove leftovers from a copy that stopped halfway.
  /// </summary>
  private readonly List<string> created = new();
  /// <summary>
  /// Maps an original reference, compared case-insensitively, to its new file name, so a picture
  /// named in several fields or in several Copy calls is copied only once per instance.
  /// </summary>
  private readonly Dictionary<string, string> copied = new(StringComparer.OrdinalIgnoreCase);
  private ReleaseReviewTransaction transaction;
  private bool committed;

  /// <summary>
  /// Both folders resolve to the project's TestCase image folder, so the copies land beside their
  /// originals.
  /// </summary>
  public ReusableTestStepImages(Project project)
    : this(Path.Combine(project.HtmlEditorInlineImagesBaseFolderPath.FullName, "TestCase"),
           Path.Combine(project.HtmlEditorInlineImagesBaseFolderPath.FullName, "TestCase")) => transaction = ReleaseReviewTransaction.Current(project);

  public ReusableTestStepImages(Base.DBObjectBase source, Base.DBObjectBase destination)
    : this(source.HtmlEditorInlineImagesFolderPath.FullName, destination.HtmlEditorInlineImagesFolderPath.FullName) => transaction = ReleaseReviewTransaction.Current(destination.Project);

  private ReusableTestStepImages(string source, string destination) { sourceFolder = source; destinationFolder = destination; }

  /// <summary>Rewrites editor and browser URLs to the freshly copied collision-safe file.</summary>
  public ReusableTestStepSection Copy(ReusableTestStepSection section)
  {
    foreach (string reference in (section.StepsHtml ?? "").GetContainedImageFileNames()
      .Concat((section.ExpectedHtml ?? "").GetContainedImageFileNames()).Distinct(StringComparer.OrdinalIgnoreCase))
    {
      string fileName = Uri.UnescapeDataString(reference);
      // Only a bare file name passes: after unescaping, a directory part, an invalid character or
      // a dot segment throws "Invalid" before any path is combined.
      if (Path.GetFileName(fileName) != fileName || fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || fileName is "." or "..")
        throw ReusableTestStepService.Error("Invalid");
      if (!this.copied.TryGetValue(reference, out string newName))
      {
        string source = Path.Combine(this.sourceFolder, fileName);
        if (!File.Exists(source)) throw ReusableTestStepService.Error("ImageMissing");
        // The new name is the 32 hex digits of a new GUID plus the original extension; for
        // example, photo.PNG becomes a 32-digit name ending in .PNG.
        newName = Guid.NewGuid().ToString("N") + Path.GetExtension(fileName);
        string target = Path.Combine(this.destinationFolder, newName), partial = target + ".tmp";
        // The temporary path is recorded before copying, so a half-written file is deleted on
        // rollback. Copying to .tmp and then moving, neither with overwrite, means the final name
        // appears only after the copy finishes, and an existing file makes the call throw.
        this.created.Add(partial);
        File.Copy(source, partial, false);
        File.Move(partial, target, false);
        // The target is recorded only after the move succeeds, once the .tmp path no longer
        // exists.
        this.created.Add(target);
        this.copied.Add(reference, newName);
      }
      // Raw fields get the img-tag and Markdown patterns, while the HTML fields get only the
      // img-tag patterns.
      section.StepsRaw = Rename(section.StepsRaw, reference, newName, true);
      section.ExpectedRaw = Rename(section.ExpectedRaw, reference, newName, true);
      section.StepsHtml = Rename(section.StepsHtml, reference, newName, false);
      section.ExpectedHtml = Rename(section.ExpectedHtml, reference, newName, false);
    }
    return section;
  }

  /// <summary>Renames the image in both raw Markdown and converted browser HTML without disturbing unrelated URLs.</summary>
  private static string Rename(string text, string oldName, string newName, bool raw)
  {
    if (text == null) return null;
    // The old reference is escaped together with the placeholder prefix, so regex metacharacters
    // in a file name match literally.
    string pattern = Regex.Escape(HtmlImageHelper.ImagesFolderPathPlaceHolder + "/" + oldName);
    string newUrl = HtmlImageHelper.ImagesFolderPathPlaceHolder + "/" + newName;
    // Quoted src: group 1 keeps the tag prefix and the opening quote, and the lookahead requires
    // the closing quote. With oldName a.png, src="…/a.png.bak" is therefore left alone. The lambda
    // keeps any $ in newUrl from being read as a substitution.
    text = Regex.Replace(text, @"(<img\b[^>]*?\bsrc\s*=\s*[""'])" + pattern + @"(?=[""'])",
      m => m.Groups[1].Value + newUrl, RegexOptions.IgnoreCase);
    // Unquoted src: the name must end at whitespace, a slash or >.
    text = Regex.Replace(text, @"(<img\b[^>]*?\bsrc\s*=\s*)" + pattern + @"(?=[\s/>])",
      m => m.Groups[1].Value + newUrl, RegexOptions.IgnoreCase);
    if (raw)
    {
      // Markdown inline image ![alt](url): the URL may sit in angle brackets and must end at
      // whitespace or ).
      text = Regex.Replace(text, @"(!\[[^\]]*\]\(\s*<?)" + pattern + @"(?=>?(?:\s|\)))",
        m => m.Groups[1].Value + newUrl, RegexOptions.IgnoreCase);
      // Markdown reference definition lines "[label]: url" indented up to three spaces. Multiline
      // makes ^ and $ match per line.
      text = Regex.Replace(text, @"(^\s{0,3}\[[^\]]+\]:\s*<?)" + pattern + @"(?=>?(?:\s|$))",
        m => m.Groups[1].Value + newUrl, RegexOptions.IgnoreCase | RegexOptions.Multiline);
    }
    return text;
  }

  public void Commit()
  {
    // Repeated calls register the rollback callback only once.
    if (committed) return;
    // If the transaction later rolls back, the callback clears the flag so that Dispose actually
    // deletes the files.
    transaction?.OnRollback(() => { committed = false; Dispose(); });
    committed = true;
  }
  public void Dispose()
  {
    // After Commit nothing is deleted; otherwise every tracked file that still exists is removed.
    if (committed) return;
    List<Exception> failures = null;
    // Each failed delete is logged and collected while the loop continues, and all the failures
    // are then thrown together.
    foreach (string path in created)
      try { if (File.Exists(path)) File.Delete(path); } catch (Exception failure) { Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.LogError("Reusable step image rollback failed.", failure); (failures ??= new List<Exception>()).Add(failure); }
    if (failures != null) throw new AggregateException("Reusable step image rollback failed.", failures);
  }
}
