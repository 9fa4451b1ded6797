// Other names callers use for members of these enums. They are static members, not enum aliases:
// with duplicate values Enum.ToString()/GetName may return an alias instead of the member's own name.
// They are in the global namespace, so callers that name the enum fully qualified or through a using alias find them.
using AsynchronousMode = VelbeLio.AsynchronousMode;

public static class AsynchronousModeNames
{
    extension(AsynchronousMode)
    {
        public static AsynchronousMode SYNCHRONOUS => AsynchronousMode.Synchronous;
        public static AsynchronousMode ASYNCHRONOUS => AsynchronousMode.Asynchronous;
        public static AsynchronousMode ASYNCHRONOUS_IF_FOREGROUND_THREAD => AsynchronousMode.Decide;
        public static AsynchronousMode None => AsynchronousMode.Synchronous;
        public static AsynchronousMode UseCurrent => AsynchronousMode.Synchronous;
        public static AsynchronousMode Sequential => AsynchronousMode.Synchronous;
        public static AsynchronousMode Inline => AsynchronousMode.Synchronous;
        public static AsynchronousMode NowForeground => AsynchronousMode.Synchronous;
        public static AsynchronousMode Synchronously => AsynchronousMode.Synchronous;
        public static AsynchronousMode Synchron => AsynchronousMode.Synchronous;
        public static AsynchronousMode NotAsynchronous => AsynchronousMode.Synchronous;
        public static AsynchronousMode TryRunSynchronous => AsynchronousMode.Synchronous;
        public static AsynchronousMode Legacy => AsynchronousMode.Synchronous;
    }
}
