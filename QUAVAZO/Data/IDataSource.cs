namespace QUAVAZO.Data;

/// <summary>
/// Marks an element that supplies data.
/// </summary>
public interface IDataSource
{
}
