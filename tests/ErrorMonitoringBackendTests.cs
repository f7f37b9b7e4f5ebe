using System;
using System.IO;
using System.Threading.Tasks;
using FENREVIA.Framework.ErrorMonitoring;
using Xunit;

namespace FENREVIA.Framework.Tests;

public class ErrorMonitoringBackendTests
{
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
    Task.Run(() => throw new InvalidOperationException()).ContinueWith(_ => { }).Wait();
  }
}
