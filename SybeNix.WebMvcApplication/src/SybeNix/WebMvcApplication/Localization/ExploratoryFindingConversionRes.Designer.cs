namespace SybeNix.WebMvcApplication.Localization;

using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
public class ExploratoryFindingConversionRes
{
    private static ResourceManager? resourceMan;
    private static CultureInfo? resourceCulture;

    public static ResourceManager ResourceManager => resourceMan ??= new ResourceManager("SybeNix.WebMvcApplication.Localization.ExploratoryFindingConversionRes", typeof(ExploratoryFindingConversionRes).Assembly);
    public static CultureInfo? Culture { get => resourceCulture; set => resourceCulture = value; }
    public static string Title => ResourceManager.GetString("Title", resourceCulture);
    public static string Lead => ResourceManager.GetString("Lead", resourceCulture);
    public static string Entry => ResourceManager.GetString("Entry", resourceCulture);
    public static string Back => ResourceManager.GetString("Back", resourceCulture);
    public static string Source => ResourceManager.GetString("Source", resourceCulture);
    public static string Destination => ResourceManager.GetString("Destination", resourceCulture);
    public static string ChooseDestination => ResourceManager.GetString("ChooseDestination", resourceCulture);
    public static string CaseTitle => ResourceManager.GetString("CaseTitle", resourceCulture);
    public static string Description => ResourceManager.GetString("Description", resourceCulture);
    public static string Prerequisites => ResourceManager.GetString("Prerequisites", resourceCulture);
    public static string Steps => ResourceManager.GetString("Steps", resourceCulture);
    public static string ExpectedResults => ResourceManager.GetString("ExpectedResults", resourceCulture);
    public static string ManualHint => ResourceManager.GetString("ManualHint", resourceCulture);
    public static string Preview => ResourceManager.GetString("Preview", resourceCulture);
    public static string PreviewTitle => ResourceManager.GetString("PreviewTitle", resourceCulture);
    public static string PreviewHint => ResourceManager.GetString("PreviewHint", resourceCulture);
    public static string Create => ResourceManager.GetString("Create", resourceCulture);
    public static string Revise => ResourceManager.GetString("Revise", resourceCulture);
    public static string Cancel => ResourceManager.GetString("Cancel", resourceCulture);
    public static string EvidenceCopy => ResourceManager.GetString("EvidenceCopy", resourceCulture);
    public static string NoEvidence => ResourceManager.GetString("NoEvidence", resourceCulture);
    public static string Converted => ResourceManager.GetString("Converted", resourceCulture);
    public static string OpenCase => ResourceManager.GetString("OpenCase", resourceCulture);
    public static string TargetUnavailable => ResourceManager.GetString("TargetUnavailable", resourceCulture);
    public static string NoDestinations => ResourceManager.GetString("NoDestinations", resourceCulture);
    public static string Demo => ResourceManager.GetString("Demo", resourceCulture);
    public static string InvalidInput => ResourceManager.GetString("InvalidInput", resourceCulture);
    public static string Unavailable => ResourceManager.GetString("Unavailable", resourceCulture);
    public static string UnavailableRetained => ResourceManager.GetString("UnavailableRetained", resourceCulture);
    public static string PreviewExpired => ResourceManager.GetString("PreviewExpired", resourceCulture);
    public static string Conflict => ResourceManager.GetString("Conflict", resourceCulture);
    public static string EvidenceError => ResourceManager.GetString("EvidenceError", resourceCulture);
    public static string Unknown => ResourceManager.GetString("Unknown", resourceCulture);
    public static string EmptyText => ResourceManager.GetString("EmptyText", resourceCulture);
    public static string LookupError => ResourceManager.GetString("LookupError", resourceCulture);
    public static string ReloadRetained => ResourceManager.GetString("ReloadRetained", resourceCulture);
    public static string Origin => ResourceManager.GetString("Origin", resourceCulture);
    public static string OriginUnavailable => ResourceManager.GetString("OriginUnavailable", resourceCulture);
    public static string DestinationUnavailable => ResourceManager.GetString("DestinationUnavailable", resourceCulture);
}
