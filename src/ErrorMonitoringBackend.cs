/*
 * Subscribes to process-wide unhandled exceptions and unobserved task exceptions, recording each
 * through ErrorMonitoringService in a database built per failure by the supplied factory.
 * Recording runs synchronously, and any error it raises is written to the console instead of
 * escaping the handler.
 */
using System;
using System.Threading.Tasks;
using FENREVIA.Framework.Backend;
using FENREVIA.Framework.Backend.Services;

namespace FENREVIA.Framework.ErrorMonitoring;

public static class ErrorMonitoringBackend
{
  public static void RegisterGlobalExceptionHandlers(Func<IDisposable> createDatabase)
  {
    AppDomain.CurrentDomain.UnhandledException += (_, eventArgs) =>
    {
      if (eventArgs.ExceptionObject is not Exception exception)
        return;

      // A terminating runtime records the exception as fatal, otherwise as error.
      PersistException(createDatabase, exception, "backend.process", eventArgs.IsTerminating ? "fatal" : "error", "process");
    };

    TaskScheduler.UnobservedTaskException += (_, eventArgs) =>
    {
      try
      {
        PersistException(createDatabase, eventArgs.Exception, "backend.task", "error", "task");
      }
      finally
      {
        // In the finally block, the task exception is marked observed even when recording fails.
        eventArgs.SetObserved();
      }
    };
  }

  private static void PersistException(Func<IDisposable> createDatabase, Exception exception, string source, string severity, string channel)
  {
    try
    {
      using var database = createDatabase();
      // A factory result that is not a BaseDatabase throws here, and the catch below logs it.
      if (database is not BaseDatabase backendDatabase)
        throw new InvalidOperationException("The created database instance must inherit from BaseDatabase.");

      // Blocks on the async capture because the event handlers are synchronous.
      ErrorMonitoringService.CaptureExceptionAsync(backendDatabase, exception, new ErrorMonitoringCaptureInput
      {
        Source = source,
        Severity = severity,
      })
        .GetAwaiter()
        .GetResult();
    }
    catch (Exception captureError)
    {
      Console.WriteLine($"[ERROR_MONITORING] Failed to persist {channel} exception: {captureError.Message}");
    }
  }
}
