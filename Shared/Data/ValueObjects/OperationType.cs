/*
 * Maps each operation type to its code: incoming to receipt, outgoing to delivery, production to
 * production, and internal and external both to transfer.
 */
using Shared.Data.Enums;

namespace Shared.Data.ValueObjects;

public enum OperationType
{
    Incoming,
    Outgoing,
    Internal,
    External,
    Production,
}

public static class OperationTypeExtensions
{
    extension(OperationType operationType)
    {
        public OperationTypeCode Code => operationType switch
        {
            OperationType.Incoming => OperationTypeCode.Receipt,
            OperationType.Outgoing => OperationTypeCode.Delivery,
            OperationType.Production => OperationTypeCode.Production,
            _ => OperationTypeCode.Transfer,
        };
    }
}
