namespace App.Sync
{
	/// <summary>
	/// Runs a batch configured by the callback, capped at the given message count.
	/// </summary>
	internal interface IBatchProcessor : global::App.Contracts.IOutParamSource
	{
		void ProcessBatch(global::System.Action<global::App.Contracts.TypeMappingSet> configure, int messageMaxCount = 1000);
	}

	/// <summary>
	/// Flushes up to the given count of pending messages; also resettable.
	/// </summary>
	internal interface IBatchFlusher : global::App.Contracts.IResettable
	{
		void FlushBatch(int messageMaxCount = 1000);
	}
}
