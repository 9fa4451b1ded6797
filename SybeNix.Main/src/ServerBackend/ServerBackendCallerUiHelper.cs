/*
 * Runs a backend API call, described by a JSON or BSON information object, in the way its CallKind
 * chooses: inside a progress dialog, queued on the application thread pool, or directly on the
 * calling thread. Each public overload first resolves the thread-dependent kind and then
 * dispatches. The progress and pool modes wrap the private CallServerBackendServiceReal overload
 * in the same log-then-OnError handling, while the blocking mode lets exceptions reach the caller.
 * CallServerBackendServiceReal stamps the request with client and session data, posts it, and
 * stores the session ID from the response, so every mode shares one send and receive path.
 */
using System;
using System.Threading;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Properties;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;
using SybeNix.RuntimeFrontend.BackendCommunication;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Main.ServerBackend
{
    /// <summary>
    /// Helps calling web service from user interface.
    /// </summary>
    public static class ServerBackendCallerUiHelper
    {
        /// <summary>
        /// Calls the server backend service.
        /// </summary>
        // JSON is the backend's usual wire format, so a target-typed "new()" of the call information means this one.
        [System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        public static U CallServerBackendService<T, U>(ServerBackendCallerUiJsonInformation<T, U> info)
            where T : ClientServerCommunicationToServerBaseModel
            where U : ClientServerCommunicationFromServerBaseModel
        {
            // A null info is rejected before CallKind is read.
            if (info == null) throw new ArgumentNullException(nameof(info));
            // The resolved kind is written back into the caller's info object, so a reused info
            // keeps CallDirectlyBlocking after one call from a background thread, and the blocking
            // branch then applies its rule against OnSuccess and OnError handlers.
            if (info.CallKind == ServerBackendCallKind.CheckDependingOnCurrentThread && Thread.CurrentThread.IsBackground)
                info.CallKind = ServerBackendCallKind.CallDirectlyBlocking;
            switch (info.CallKind)
            {
                case ServerBackendCallKind.ShowProgressDialogIfApplicable:
                    {
                        // The worker delegate below captures and assigns this local, and it is
                        // returned after the progress object is disposed; it stays default(U) when
                        // the call fails and OnError answers Ignore.
                        var result = default(U);
                        // With DelayShowProgressDialog false the threshold is zero, so the dialog
                        // is asked to show at once; true uses DefaultShowDelay.
                        BackgroundWorkerLongProgressGuiParameters nestedParam = new BackgroundWorkerLongProgressGuiParameters
                        {
                            OwnerForm = MainHost.GetIntelligentActiveForm(),
                            ShowIfWorksLongerThan = info.DelayShowProgressDialog ? BackgroundWorkerLongProgressGuiParameters.DefaultShowDelay : TimeSpan.Zero,
                            Worker = delegate
                            {
                                try
                                {
                                    result = CallServerBackendServiceReal(info);
                                    // OnSuccess runs inside the worker after result is set, so it
                                    // sees the same value this method returns.
                                    info.OnSuccess?.Invoke(result);
                                }
                                catch (Exception ex)
                                {
                                    // Every failure is logged before OnError is consulted,
                                    // including failures that are later ignored.
                                    LogCentral.Current.Error(ex);
                                    // With no OnError handler the outcome is Throw, so the
                                    // exception leaves the worker.
                                    var doIt = info.OnError?.Invoke(ex) ?? ErrorHandlingResult.Throw;
                                    switch (doIt)
                                    {
                                        case ErrorHandlingResult.Throw:
                                            // A bare throw keeps the original exception and its
                                            // stack trace.
                                            throw;
                                        case ErrorHandlingResult.Ignore:
                                            return;
                                        default:
                                            // Any ErrorHandlingResult value other than Throw and
                                            // Ignore ends in ArgumentOutOfRangeException.
                                            throw new ArgumentOutOfRangeException(nameof(doIt), doIt, null);
                                    }
                                }
                            },
                            Text = Resources.Processing,
                            CancellationMode = ProgressCancellationMode.NotCancelable
                        };
                        // The progress object is created and disposed at once, with nothing in the
                        // block, and result is read only after disposal.
                        using (new BackgroundWorkerLongProgressGui(nestedParam))
                        {
                            // Just call it and dispose.
                        }
                        return result;
                    }
                case ServerBackendCallKind.FireAndForgetInThreadPool:
                // In this JSON overload the direct fire-and-forget kind shares the thread-pool
                // path, and both kinds return before the call has run.
                case ServerBackendCallKind.CallDirectlyFireAndForget:
                    // For the work item label, an empty ThreadPoolDescription with MethodName
                    // "Ping" gives "JSON calling server backend API 'Ping'.".
                    ThreadPoolManager.Instance.QueueWorkItem(
                        string.IsNullOrEmpty(info.ThreadPoolDescription) ? "JSON calling server backend API '" + info.MethodName + "'." : info.ThreadPoolDescription,
                        parameters =>
                        {
                            try
                            {
                                // This result is local to the work item and reaches the caller
                                // only through OnSuccess.
                                var result = CallServerBackendServiceReal(info);
                                info.OnSuccess?.Invoke(result);
                            }
                            catch (Exception ex)
                            {
                                LogCentral.Current.Error(ex);
                                // Handled as in the progress worker: the failure is logged first,
                                // then OnError decides, and the default of Throw applies on the
                                // pool thread.
                                var doIt = info.OnError?.Invoke(ex) ?? ErrorHandlingResult.Throw;
                                switch (doIt)
                                {
                                    case ErrorHandlingResult.Throw:
                                        throw;
                                    case ErrorHandlingResult.Ignore:
                                        return;
                                    default:
                                        throw new ArgumentOutOfRangeException(nameof(doIt), doIt, null);
                                }
                            }
                        });
                    // Returns default(U) at once, because the real response is delivered only to
                    // OnSuccess later.
                    return default;
                case ServerBackendCallKind.CallDirectlyBlocking:
                    // The blocking mode returns the response and lets exceptions reach the caller,
                    // so callbacks are refused rather than skipped without notice.
                    if (info.OnSuccess != null)
                        throw new Exception($"JSON calling the web API with call kind '{info.CallKind}' does not support an '{nameof(info.OnSuccess)}' handler.");
                    if (info.OnError != null)
                        throw new Exception($"JSON calling the web API with call kind '{info.CallKind}' does not support an '{nameof(info.OnError)}' handler.");

                    // Runs on the calling thread with no logging or error translation here.
                    return CallServerBackendServiceReal(info);
                default:
                    // Any kind without a branch above ends here.
                    throw new ArgumentOutOfRangeException(nameof(info.CallKind), info.CallKind, null);

            }
        }

        /// <summary>
        /// Calls the server backend service.
        /// </summary>
        public static U CallServerBackendService<T, U>(ServerBackendCallerUiBsonInformation<T, U> info)
            where T : ClientServerCommunicationToServerBaseModel
            where U : ClientServerCommunicationFromServerBaseModel
        {
            if (info == null) throw new ArgumentNullException(nameof(info));
            // Same null check and thread-dependent resolution as the JSON overload, and
            // info.CallKind is again written back.
            if (info.CallKind == ServerBackendCallKind.CheckDependingOnCurrentThread && Thread.CurrentThread.IsBackground)
                info.CallKind = ServerBackendCallKind.CallDirectlyBlocking;
            switch (info.CallKind)
            {
                // The progress-dialog flow matches the JSON overload; only the private call it
                // wraps posts BSON.
                case ServerBackendCallKind.ShowProgressDialogIfApplicable:
                    {
                        var result = default(U);

                        BackgroundWorkerLongProgressGuiParameters nestedParam = new BackgroundWorkerLongProgressGuiParameters
                        {
                            OwnerForm = MainHost.GetIntelligentActiveForm(),
                            ShowIfWorksLongerThan = info.DelayShowProgressDialog ? BackgroundWorkerLongProgressGuiParameters.DefaultShowDelay : TimeSpan.Zero,
                            Worker = delegate
                            {
                                try
                                {
                                    result = CallServerBackendServiceReal(info);
                                    info.OnSuccess?.Invoke(result);
                                }
                                catch (Exception ex)
                                {
                                    LogCentral.Current.Error(ex);
                                    var doIt = info.OnError?.Invoke(ex) ?? ErrorHandlingResult.Throw;
                                    switch (doIt)
                                    {
                                        case ErrorHandlingResult.Throw:
                                            throw;
                                        case ErrorHandlingResult.Ignore:
                                            return;
                                        default:
                                            throw new ArgumentOutOfRangeException(nameof(doIt), doIt, null);
                                    }
                                }
                            },
                            Text = Resources.Processing,
                            CancellationMode = ProgressCancellationMode.NotCancelable
                        };
                        using (new BackgroundWorkerLongProgressGui(nestedParam))
                        {
                            // Just call it and dispose.
                        }
                        return result;
                    }
                // This overload has no case for CallDirectlyFireAndForget, so that kind reaches
                // the default branch.
                case ServerBackendCallKind.FireAndForgetInThreadPool:
                    // The default label here starts with "BSON calling" instead of "JSON calling".
                    ThreadPoolManager.Instance.QueueWorkItem(
                        string.IsNullOrEmpty(info.ThreadPoolDescription) ? "BSON calling server backend API '" + info.MethodName + "'." : info.ThreadPoolDescription,
                        parameters =>
                        {
                            try
                            {
                                var result = CallServerBackendServiceReal(info);
                                info.OnSuccess?.Invoke(result);
                            }
                            catch (Exception ex)
                            {
                                LogCentral.Current.Error(ex);
                                var doIt = info.OnError?.Invoke(ex) ?? ErrorHandlingResult.Throw;
                                switch (doIt)
                                {
                                    case ErrorHandlingResult.Throw:
                                        throw;
                                    case ErrorHandlingResult.Ignore:
                                        return;
                                    default:
                                        throw new ArgumentOutOfRangeException(nameof(doIt), doIt, null);
                                }
                            }
                        });
                    // The caller gets default(U), and results and errors are visible only through
                    // OnSuccess and OnError.
                    return default;
                case ServerBackendCallKind.CallDirectlyBlocking:
                    // Callbacks are refused here as in the JSON blocking branch.
                    if (info.OnSuccess != null)
                        throw new Exception($"BSON calling the web API with call kind '{info.CallKind}' does not support an '{nameof(info.OnSuccess)}' handler.");
                    if (info.OnError != null)
                        throw new Exception($"BSON calling the web API with call kind '{info.CallKind}' does not support an '{nameof(info.OnError)}' handler.");

                    return CallServerBackendServiceReal(info);
                default:
                    throw new ArgumentOutOfRangeException(nameof(info.CallKind), info.CallKind, null);
            }
        }

        /// <summary>
        /// Builds a new caller from the current server URL and proxy on each call, so the next
        /// request picks up any change to these settings in MainHost.
        /// </summary>
        private static U CallServerBackendServiceReal<T, U>(ServerBackendCallerUiJsonInformation<T, U> info)
            where T : ClientServerCommunicationToServerBaseModel
            where U : ClientServerCommunicationFromServerBaseModel
        {
            var proxy = new ServerBackendWebApiCallerCore(ServerBackendCommunicationHelper.CreateInfo());
            // FillForSendToServer copies the stored session ID into the request before posting,
            // and FillFromReceiveFromServer then overwrites it with the ID in the response.
            var response = proxy.PostJson<T, U>(
                ServerBackendCommunicationHelper.FillForSendToServer(info.InputModel, info.HintProject),
                info.MethodName,
                info.PostInfo);
            // A null response comes back as null and leaves the session ID untouched.
            return ServerBackendCommunicationHelper.FillFromReceiveFromServer(response);
        }

        /// <summary>
        /// Works like the JSON method above but posts through PostBson.
        /// </summary>
        private static U CallServerBackendServiceReal<T, U>(ServerBackendCallerUiBsonInformation<T, U> info)
            where T : ClientServerCommunicationToServerBaseModel
            where U : ClientServerCommunicationFromServerBaseModel
        {
            var proxy = new ServerBackendWebApiCallerCore(ServerBackendCommunicationHelper.CreateInfo());
            var response = proxy.PostBson<T, U>(
                ServerBackendCommunicationHelper.FillForSendToServer(info.InputModel, info.HintProject),
                info.MethodName,
                info.PostInfo);
            return ServerBackendCommunicationHelper.FillFromReceiveFromServer(response);
        }
    }
}
