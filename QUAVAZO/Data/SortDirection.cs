/*
 * Lists the two sort orders, Ascending and Descending.
 */
using YamlDotNet.Serialization;

namespace QUAVAZO.Data;

public enum SortDirection { Ascending, Descending }
