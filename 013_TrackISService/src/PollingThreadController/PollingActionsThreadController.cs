/*
 * Starts and stops background polling jobs chosen by name from the polling_service table.
 * StartTasks reads the enabled rows, uses reflection to find a matching method marked with
 * PollingMethodAttribute, creates its declaring type and calls the method with a new cancellation
 * token. Each task and its token source are stored in runningTasks under the row's name. StopTasks
 * later uses that entry to cancel the job, wait for it and remove it.
 */
using Microsoft.Extensions.Hosting;
using Serilog.Events;
using System.Reflection;
using TrackIS.DataModel;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain.Attributes;

namespace TrackIS.Service.PollingThreadController
{
    public class PollingActionsThreadController
    {
        /// <summary>
        /// Keyed by polling_service name, so StopTasks can cancel and await the exact job that
        /// received each token.
        /// </summary>
        private Dictionary<string, (Task Task, CancellationTokenSource Cts)> runningTasks
    = new Dictionary<string, (Task Task, CancellationTokenSource Cts)>();

        public void StartTasks()
        {
            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Starting threads", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);

            TrackIS_Entities dbContext = new TrackIS_Entities();
            // Points the new context at the configured database before the query below runs.
            dbContext.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;
            List<polling_service> enabledTasks = dbContext.polling_service.Where(p => p.enabled).ToList();

            foreach (polling_service item in enabledTasks)
            {
                // Calling StartTasks again does not start a second copy of a job already stored
                // under this name.
                if (runningTasks.ContainsKey(item.name)) continue;

                PollingMethodMetadata pollingMethodMetadata = GetPollingMethodByName(item.name);

                if (pollingMethodMetadata == null)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Method '{item.name}' NOT FOUND.", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
                    continue;
                }

                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Method '{item.name}' found.", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);

                // Needs a public parameterless constructor; for a static method Invoke ignores
                // this instance.
                object? instance = Activator.CreateInstance(pollingMethodMetadata.DeclaringType);
                var cancellationTokenSource = new CancellationTokenSource();
                // Invoke runs the method synchronously up to its first await and then returns the
                // Task. The cast holds because only methods declared to return Task are matched.
                Task task = (Task)pollingMethodMetadata.Method.Invoke(instance, new object[] { cancellationTokenSource.Token });

                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Task started: {item.name}.", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                runningTasks[item.name] = (task, cancellationTokenSource);
            }
        }
        


        public async void StopTasks()
        {
            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Stopping {runningTasks.Count} threads", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
            foreach (var workerTaskName in runningTasks.Keys)
            {
                if (runningTasks.TryGetValue(workerTaskName, out var taskInfo))
                {
                    // Cancel only signals the token; the job stops when its own code observes it,
                    // which the await below waits for.
                    taskInfo.Cts.Cancel();
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Task stopped: {workerTaskName}.", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                }
                else
                {
                    break;
                }

                // A job ending through its token is the normal shutdown path; any other failure is
                // logged so the remaining jobs are still stopped.
                try { await taskInfo.Task; }
                catch (OperationCanceledException) { }
                catch (Exception ex)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Task {workerTaskName} ended with error: {ex.Message}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                }
                runningTasks.Remove(workerTaskName);
                taskInfo = default;

            }
        }

        /// <summary>
        /// Searches every loaded assembly and returns the first method whose name matches exactly,
        /// that has PollingMethodAttribute, returns Task and takes one CancellationToken. Returns
        /// null if none matches. For example, a method with the right name that returns
        /// Task&lt;int&gt; is skipped, because the return type must be Task itself.
        /// </summary>
        public static PollingMethodMetadata? GetPollingMethodByName(string methodName)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();

            foreach (var assembly in assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    // When some types fail to load, the ones that did load are still searched
                    // rather than skipping the whole assembly.
                    types = ex.Types.Where(t => t != null).ToArray();
                }

                foreach (var type in types)
                {
                    // DeclaredOnly stops inherited methods from matching again under derived
                    // types; NonPublic and Static include private and static methods.
                    MethodInfo[] methods = type.GetMethods(
                        BindingFlags.Instance | BindingFlags.Static |
                        BindingFlags.Public | BindingFlags.NonPublic |
                        BindingFlags.DeclaredOnly);

                    foreach (var method in methods)
                    {
                        if (method.Name != methodName) continue;

                        var attr = method.GetCustomAttribute<PollingMethodAttribute>();
                        if (attr != null &&
                            method.ReturnType == typeof(Task) &&
                            method.GetParameters().Length == 1 &&
                            method.GetParameters()[0].ParameterType == typeof(CancellationToken))
                        {
                            return new PollingMethodMetadata
                            {
                                Method = method,
                                DeclaringType = type
                            };
                        }
                    }
                }
            }

            return null;
        }




        /// <summary>
        /// StartTasks needs the declaring type to create the instance the method is invoked on.
        /// </summary>
        public class PollingMethodMetadata
        {
            public MethodInfo Method { get; set; }
            public Type DeclaringType { get; set; }
        }
    }
}
