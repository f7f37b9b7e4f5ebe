/*
 * Records an exception as a row holding the given source, severity and the exception's full text
 * in a SQLite table, which is created on first use.
 */
using System;
using System.Threading.Tasks;

namespace FENREVIA.Framework.Backend.Services;

public class ErrorMonitoringCaptureInput
{
  public string Source { get; init; }
  public string Severity { get; init; }
}

public static class ErrorMonitoringService
{
  public static async Task CaptureExceptionAsync(BaseDatabase database, Exception exception, ErrorMonitoringCaptureInput input)
  {
    using var command = database.CreateCommand();
    // Both statements run in one command, so the table exists before the insert, and the values
    // fill the columns in declared order.
    command.CommandText = "CREATE TABLE IF NOT EXISTS error_events (source TEXT, severity TEXT, exception TEXT); INSERT INTO error_events VALUES ($source, $severity, $exception)";
    command.Parameters.AddWithValue("$source", input.Source);
    command.Parameters.AddWithValue("$severity", input.Severity);
    command.Parameters.AddWithValue("$exception", exception.ToString());
    await command.ExecuteNonQueryAsync();
  }
}
