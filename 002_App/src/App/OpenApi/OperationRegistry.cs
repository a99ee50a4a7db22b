/*
 * Keeps operations in memory, keyed by operation id. Registering an id that already exists
 * replaces the earlier operation, and Get throws on an empty or unknown id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Documents;

namespace App.OpenApi;

internal class OperationRegistry : IRecordStore {
    private readonly Dictionary<string, Operation> _operations = new Dictionary<string, Operation>();

    public void Register(string operationId, Operation operation) {
        if (string.IsNullOrEmpty(operationId))
            throw new ArgumentException("OperationId cannot be null or empty", nameof(operationId));

        if (operation == null)
            throw new ArgumentNullException(nameof(operation));

        // The indexer overwrites an existing entry, so the last registration for an id wins.
        _operations[operationId] = operation;
    }

    public Operation Get(string operationId) {
        if (string.IsNullOrEmpty(operationId))
            throw new ArgumentException("OperationId cannot be null or empty", nameof(operationId));

        if (!_operations.TryGetValue(operationId, out var operation))
            throw new KeyNotFoundException($"Operation '{operationId}' not found in registry.");

        return operation;
    }

    public List<Operation> GetAll() {
        // The values are copied into a new list, so callers can change the list without affecting
        // the registry.
        return _operations.Values.ToList();
    }
}
