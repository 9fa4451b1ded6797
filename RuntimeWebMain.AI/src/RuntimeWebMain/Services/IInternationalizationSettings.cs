/*
 * Lists the active languages and names the default one as strings.
 */
namespace RuntimeWebMain.Services
{
    public interface IInternationalizationSettings
    {
        string[] ActiveLanguages { get; set; }
        string DefaultLanguage {get;set;}
    }
}
