using System.Collections.Generic;
using App.Contracts;
using App.Reflection.Proxies;

namespace App.Sync
{
    /// <summary>
    /// Consumer that records results in memory and reports them through the options' MappingsCallback.
    /// </summary>
    internal class ResultPublisher(
        IEngineOptions generationParameters, ICounterState generationHistory, 
        ICompletionNotifier generationStatus) : IMemberConsumer
    {
        public void SyncFiles(IEnumerable<TypeDescriptor> generationResults)
        {
            // Cleared so mappings from an earlier run do not carry over.
            generationHistory.TypeMappings.Clear();

            foreach (var result in generationResults)
            {
                generationHistory.TypeMappings.Add(
                    new GeneratedTypeMapping(result.ClrType, result.FileName, result.Folder, result.Content));
            }

            generationStatus.UpdateSuccessStatus();

            // Read after the success update, so the timestamp reflects the completed run.
            generationHistory.Timestamp = generationStatus.ElapsedMilliseconds;

            var resultSummary = new TypeMappingSet(generationHistory.TypeMappings, generationHistory.Timestamp);

            // The callback is optional, and a null callback means no summary is published.
            generationParameters.MappingsCallback?.Invoke(resultSummary);
        }
    }
}
