namespace App.Sync
{
	/// <summary>
	/// Runs watch mode, handing each result to the callback and polling every given number of
	/// milliseconds.
	/// </summary>
	internal interface IBatchProcessor : global::App.Contracts.IOutParamSource
	{
		void Watch(global::System.Action<global::App.Contracts.TypeMappingSet> onResult, int millisecondsDelay = 1000);
	}

	/// <summary>
	/// Runs watch mode, polling every given number of milliseconds; also resettable.
	/// </summary>
	internal interface IBatchFlusher : global::App.Contracts.IResettable
	{
		void Watch(int millisecondsDelay = 1000);
	}
}
