/*
 * Which SQL engine applies: SqlServer, MySql or Both.
 */
namespace QUAVAZO.Elements
{
    public enum SqlEngine
    {
        Both,
        SqlServer,
        MySql
    }
}
