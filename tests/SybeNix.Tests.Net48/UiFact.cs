/*
 * Gives xUnit a [UiFact] that runs the test method's body on the single UI thread. The discoverer
 * turns each such method into a UiTestCase, whose runner chain (case runner, test runner, invoker)
 * each overrides one factory method only to hand on its own subclass. In that chain, only Invoker
 * changes behaviour: its CallTestMethod sends the call through UiThread.Run and waits. The test
 * class constructor, fixtures and before/after attributes stay on xUnit's own threads, and only
 * the method body runs on the UI thread.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace SybeNix.Tests.Net48;

/// <summary>
/// The one thread on which the tests show their windows, as the client shows its windows on its one UI thread: Mono's
/// Windows Forms synchronization context posts each completion (a background worker's) to the thread that made the
/// process's first control, so a window shown on another thread would wait for it forever.
/// </summary>
public static class UiThread
{
    /// <summary>
    /// Unbounded queue of work for the UI thread; steps run one at a time in the order they were
    /// added.
    /// </summary>
    static readonly BlockingCollection<Action> steps = new();

    static UiThread()
    {
        // A background thread, so a blocked step cannot keep the process alive when the runner
        // exits.
        var thread = new Thread(() => { foreach (var step in steps.GetConsumingEnumerable()) step(); }) { IsBackground = true };
        // STA, as Windows Forms expects of a thread that shows windows.
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
    }

    /// <summary>
    /// Runs a step on the thread and waits for it: its result, or its exception.
    /// </summary>
    public static T Run<T>(Func<T> step)
    {
        // Written on the UI thread and read here only after done is set, which makes the value
        // visible to this thread.
        T result = default!;
        ExceptionDispatchInfo? failed = null;
        // The caller blocks on this until the step has finished. Run must therefore not be called
        // from a step already on the UI thread, because it would wait for a step queued behind
        // itself.
        using var done = new ManualResetEventSlim();
        steps.Add(() =>
        {
            // Any exception is captured with its stack trace, not let through, so it cannot end
            // the UI thread's loop.
            try { result = step(); }
            catch (Exception e) { failed = ExceptionDispatchInfo.Capture(e); }
            finally { done.Set(); }
        });
        done.Wait();
        // Rethrown on the calling thread with the original stack trace, so xUnit reports the
        // test's own failure.
        failed?.Throw();
        return result;
    }

    /// <summary>
    /// Uses the generic overload with a null result, so void steps share the same waiting and
    /// rethrowing.
    /// </summary>
    public static void Run(Action step) => Run<object?>(() => { step(); return null; });
}

/// <summary>
/// A fact whose test method runs on the <see cref="UiThread"/>.
/// </summary>
[XunitTestCaseDiscoverer("SybeNix.Tests.Net48.UiFactDiscoverer", "SybeNix.Tests.Net48")]
public sealed class UiFactAttribute : FactAttribute;

/// <summary>
/// Named by the attribute's discoverer string, so xUnit creates this class for each [UiFact]
/// method.
/// </summary>
public sealed class UiFactDiscoverer(IMessageSink sink) : FactDiscoverer(sink)
{
    /// <summary>
    /// Same arguments as a plain fact; only the type of test case differs.
    /// </summary>
    protected override IXunitTestCase CreateTestCase(ITestFrameworkDiscoveryOptions options, ITestMethod method, IAttributeInfo fact) =>
        new UiTestCase(DiagnosticMessageSink, options.MethodDisplayOrDefault(), options.MethodDisplayOptionsOrDefault(), method);
}

public sealed class UiTestCase : XunitTestCase
{
    /// <summary>
    /// xUnit recreates test cases from serialized data through this parameterless constructor.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("For the test runner's deserialization")]
    public UiTestCase() { }

    public UiTestCase(IMessageSink sink, TestMethodDisplay display, TestMethodDisplayOptions options, ITestMethod method) : base(sink, display, options, method) { }

    /// <summary>
    /// Builds the runner chain below in place of the standard XunitTestCaseRunner.
    /// </summary>
    public override Task<RunSummary> RunAsync(IMessageSink sink, IMessageBus bus, object[] arguments, ExceptionAggregator aggregator, CancellationTokenSource cancellation) =>
        new CaseRunner(this, DisplayName, SkipReason, arguments, TestMethodArguments, bus, aggregator, cancellation).RunAsync();

    sealed class CaseRunner(IXunitTestCase testCase, string name, string skip, object[] arguments, object[] methodArguments, IMessageBus bus, ExceptionAggregator aggregator, CancellationTokenSource cancellation)
        : XunitTestCaseRunner(testCase, name, skip, arguments, methodArguments, bus, aggregator, cancellation)
    {
        /// <summary>
        /// Returns Runner instead of the standard test runner and passes every argument through
        /// unchanged.
        /// </summary>
        protected override XunitTestRunner CreateTestRunner(ITest test, IMessageBus bus, Type testClass, object[] arguments, MethodInfo method, object[] methodArguments, string skip,
            IReadOnlyList<BeforeAfterTestAttribute> beforeAfter, ExceptionAggregator aggregator, CancellationTokenSource cancellation) =>
            new Runner(test, bus, testClass, arguments, method, methodArguments, skip, beforeAfter, aggregator, cancellation);
    }

    sealed class Runner(ITest test, IMessageBus bus, Type testClass, object[] arguments, MethodInfo method, object[] methodArguments, string skip,
        IReadOnlyList<BeforeAfterTestAttribute> beforeAfter, ExceptionAggregator aggregator, CancellationTokenSource cancellation)
        : XunitTestRunner(test, bus, testClass, arguments, method, methodArguments, skip, beforeAfter, aggregator, cancellation)
    {
        /// <summary>
        /// Returns Invoker, so the timing and exception handling of the base invoker still apply.
        /// </summary>
        protected override Task<decimal> InvokeTestMethodAsync(ExceptionAggregator aggregator) =>
            new Invoker(Test, MessageBus, TestClass, ConstructorArguments, TestMethod, TestMethodArguments, BeforeAfterAttributes, aggregator, CancellationTokenSource).RunAsync();
    }

    sealed class Invoker(ITest test, IMessageBus bus, Type testClass, object[] arguments, MethodInfo method, object[] methodArguments,
        IReadOnlyList<BeforeAfterTestAttribute> beforeAfter, ExceptionAggregator aggregator, CancellationTokenSource cancellation)
        : XunitTestInvoker(test, bus, testClass, arguments, method, methodArguments, beforeAfter, aggregator, cancellation)
    {
        /// <summary>
        /// Only the method call itself moves to the UI thread; its exception reaches xUnit's
        /// aggregator through UiThread.Run's rethrow.
        /// </summary>
        protected override object CallTestMethod(object testClassInstance) => UiThread.Run(() => base.CallTestMethod(testClassInstance));
    }
}
