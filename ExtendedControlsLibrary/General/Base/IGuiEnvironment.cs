namespace ExtendedControlsLibrary.General.Base;

/// <summary>
/// The program that hosts the forms: controls hand it the exceptions they caught, so that it reports
/// them the program's way.
/// </summary>
public interface IGuiEnvironment
{
    void NotifyAboutException(Exception error);
}
