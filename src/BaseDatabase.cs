/*
 * Wraps a SQLite connection that is already open once constructed.
 */
using Microsoft.Data.Sqlite;

namespace FENREVIA.Framework.Backend;

public class BaseDatabase : SqliteConnection
{
  public BaseDatabase(string connectionString)
    : base(connectionString)
  {
    Open();
  }
}
