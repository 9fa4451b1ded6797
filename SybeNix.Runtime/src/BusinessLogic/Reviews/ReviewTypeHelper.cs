/*
 * Collects the table names of all reviewable types once per process, on a thread-pool thread
 * started by the static constructor. Readers of ReviewableTableNames wait until that scan has
 * finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.BusinessLogic.Reviews
{
    public static class ReviewTypeHelper
    {
        static ReviewTypeHelper()
        {
            doFill();
        }

        private static string[] _reviewableTableNames = null;
        private static readonly ManualResetEvent FillWait = new ManualResetEvent(false);

        private static void doFill()
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    var interfaceType = typeof(IReviewable);
                    var allTypes = new List<Type>();

                    // Only assemblies already loaded when the work item runs are scanned.
                    foreach (var loadedAssembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        try
                        {
                            // A type qualifies only if it is a concrete class implementing
                            // IReviewable with a public parameterless constructor, because each
                            // one is instantiated to read its table name. An assembly whose
                            // GetTypes throws ReflectionTypeLoadException contributes no types at
                            // all.
                            allTypes.AddRange(loadedAssembly.GetTypes().Where(t => interfaceType.IsAssignableFrom(t) && t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null));
                        }
                        catch (ReflectionTypeLoadException)
                        {
                            // skip
                        }
                    }

                    // Names are not deduplicated, so two types that share a table name put it in
                    // the list twice.
                    _reviewableTableNames = allTypes
                        .Select(type => (IReviewable)Activator.CreateInstance(type))
                        .Select(r => r.ReviewItemTableName)
                        .ToArray();
                }
                catch (Exception)
                {
                    // An exception on this pool thread would end the process; the names stay null.
                }
                finally
                {
                    // Setting the event in finally releases waiting readers even when the scan
                    // failed.
                    FillWait.Set();
                }
            });
        }

        public static string[] ReviewableTableNames
        {
            get
            {
                ThreadingHelper.SafeWaitOne(FillWait);
                return _reviewableTableNames;
            }
        }
    }
}
