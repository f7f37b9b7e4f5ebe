#:project ../src
using System;
using System.Threading.Tasks;
using FENREVIA.Framework.Backend;
using FENREVIA.Framework.ErrorMonitoring;

// Rows go to the table error_events of the SQLite file named by the first argument.
ErrorMonitoringBackend.RegisterGlobalExceptionHandlers(() => new BaseDatabase($"Data Source={args[0]}"));

LeaveFaultedTaskUnobserved();
GC.Collect();
GC.WaitForPendingFinalizers();

throw new Exception(args[1]);

static void LeaveFaultedTaskUnobserved()
{
  Task.Run(() => throw new InvalidOperationException("A background task failed.")).ContinueWith(_ => { }).Wait();
}
