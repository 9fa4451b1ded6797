using System.Runtime.Serialization;

namespace BugTrackerApi.Implementations.Redmine;

/// <summary>
/// Исключение, возникающее при работе с REST API Redmine.
/// </summary>
[Serializable]
internal sealed class RedmineApiException : Exception
{
    /// <summary>
    /// Создаёт пустой экземпляр типа <see cref="RedmineApiException"/>.
    /// </summary>
    public RedmineApiException()
    { }

    /// <summary>
    /// Упрощённый набор полей.
    /// </summary>
    /// <param name="message"> Встроенное описание ошибки. </param>
    public RedmineApiException(string? message) : base(message)
    { }

    /// <summary>
    /// Полный набор полей.
    /// </summary>
    /// <param name="message"> Встроенное описание ошибки. </param>
    /// <param name="innerException"> Exception-источник ошибки. </param>
    public RedmineApiException(string message, Exception innerException) : base(message, innerException)
    { }

    /// <summary>
    /// Инициализирует новый экземпляр класса, сохраняя сериализованные данные, а также контекст потока.
    /// </summary>
    /// <param name="info"> Сохранённая информация о сериализации. </param>
    /// <param name="context"> Поток сериализации. </param>
    private RedmineApiException(SerializationInfo info, StreamingContext context) : base(info, context)
    { }
}
