/*
 * Chooses between two SQL runtimes, SqlServer or MySql.
 */
namespace QUAVAZO.Data;

public enum SqlRuntime
{
    SqlServer,
    MySql
}
