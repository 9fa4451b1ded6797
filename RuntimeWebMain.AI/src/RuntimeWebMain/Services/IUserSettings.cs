namespace RuntimeWebMain.Services
{
    /// <summary>
    /// User section of the business-logic settings; it has no values yet.
    /// </summary>
    public interface IUserSettings
    {
    }
}
