namespace SybeNix.LocalBridge.Protocol;

/// <summary>One reply frame; the extension reads isSuccess, result and error.message.</summary>
public sealed record NativeMessageResponse(string RequestId, bool IsSuccess, object? Result, NativeMessageError? Error)
{
    public static NativeMessageResponse Success(string requestId, object result) =>
        new(requestId, true, result, null);

    public static NativeMessageResponse Failure(string requestId, string code, string message) =>
        new(requestId, false, null, new NativeMessageError(code, message));
}

public sealed record NativeMessageError(string Code, string Message);
