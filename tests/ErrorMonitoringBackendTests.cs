/*
 * Runs the example as a separate process and reads back the rows it stored, then checks that a
 * factory returning something other than a BaseDatabase leads to a console message.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using FENREVIA.Framework.Backend;
using FENREVIA.Framework.ErrorMonitoring;
using Xunit;

namespace FENREVIA.Framework.Tests;

public class ErrorMonitoringBackendTests
{
  [Fact]
  public void ExampleStoresTaskAndProcessExceptions()
  {
    var path = Path.GetTempFileName();
    Process.Start("dotnet", $"run ../../../../examples/Example.cs -- {path} crashed").WaitForExit();

    using var database = new BaseDatabase($"Data Source={path}");
    using var command = database.CreateCommand();
    // Joins all stored rows into one newline-separated string, so each expected row can be found
    // with Contains.
    command.CommandText = "SELECT group_concat(source || ' ' || severity || ' ' || exception, char(10)) FROM error_events";
    var rows = (string)command.ExecuteScalar();

    Assert.Contains("backend.task error ", rows);
    Assert.Contains("backend.process fatal System.Exception: crashed", rows);
  }

  [Fact]
  public void FailedCaptureOnlyReachesTheConsole()
  {
    var console = new StringWriter();
    Console.SetOut(console);
    ErrorMonitoringBackend.RegisterGlobalExceptionHandlers(() => new MemoryStream());

    LeaveFaultedTaskUnobserved();
    GC.Collect();
    GC.WaitForPendingFinalizers();

    Assert.Contains("Failed to persist task exception: The created database instance must inherit from BaseDatabase.", console.ToString());
  }

  private static void LeaveFaultedTaskUnobserved()
  {
    // The continuation does not read the task's exception, so once collected and finalized the
    // faulted task counts as unobserved.
    Task.Run(() => throw new InvalidOperationException()).ContinueWith(_ => { }).Wait();
  }
}
