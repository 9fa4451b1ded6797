namespace RuntimeWebMain.Services
{
    /// <summary>
    /// SMTP section of the settings tree; readers take the bound SmtpSettings values.
    /// </summary>
    public interface ISmtpSettings
    {
    }
}
