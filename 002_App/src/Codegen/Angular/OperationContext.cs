/*
 * Bundles one operation with its service class and the full list of that service's operations, so
 * code that takes an IModelTree sees all three together. The object is read-only after
 * construction.
 */
#pragma warning disable CS1591
using System;
using System.Collections.Generic;
using Codegen.Core;

namespace Codegen.Angular;

internal class OperationContext : IModelTree
{
    private readonly IModelNode _currentOperation;
    private readonly INamed _serviceClass;
    private readonly IReadOnlyList<IModelNode> _allServiceOperations;

    public IModelNode GetCurrentOperation
    {
        get
        {
            return _currentOperation;
        }
    }

    public INamed GetServiceClass
    {
        get
        {
            return _serviceClass;
        }
    }

    public IReadOnlyList<IModelNode> GetAllServiceOperations
    {
        get
        {
            return _allServiceOperations;
        }
    }

    public OperationContext(IModelNode currentOperation, INamed serviceClass, IReadOnlyList<IModelNode> allServiceOperations)
    {
        _currentOperation = currentOperation ?? throw new ArgumentNullException(nameof(currentOperation));
        _serviceClass = serviceClass ?? throw new ArgumentNullException(nameof(serviceClass));
        // Each argument is checked for null, so all three getters return non-null values. The list
        // is stored by reference, not copied.
        _allServiceOperations = allServiceOperations ?? throw new ArgumentNullException(nameof(allServiceOperations));
    }
}
#pragma warning restore CS1591
