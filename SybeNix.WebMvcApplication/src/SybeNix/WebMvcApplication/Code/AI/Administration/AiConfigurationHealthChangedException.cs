namespace SybeNix.WebMvcApplication.Code.AI.Administration
{
    using System;

    /// <summary>
    /// Signals that the effective AI configuration changed after the operator opened the repair form.
    /// </summary>
    public sealed class AiConfigurationHealthChangedException : InvalidOperationException
    {
    }
}
