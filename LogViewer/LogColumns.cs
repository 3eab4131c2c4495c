namespace LogViewer
{
	/// <summary>
	/// The columns a LogEvent is shown in; ColumnExtensions renders each.
	/// </summary>
	public enum LogColumns
	{
		Server,
		Area,
		Type,
		Role,
		Created,
		Message,
		ContextId,
		ClientId,
		ClientAccessKeyUid,
		ConnectorUid,
		ApplicationSystemUid,
		StoreCode,
		DeviceCode,
		CustomerId,
		ClusterCode,
		EntityType,
		MessageDetail,
		Entity,
		DurationMS,
		Stack
	}
}
