/*
 * Whether a document line holds a product or a package.
 */
namespace Shared.Data.Enums;

public enum DocumentLineType
{
    Product,
    Package,
}
