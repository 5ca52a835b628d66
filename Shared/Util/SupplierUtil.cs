/*
 * Holds the two supplier navigation names, in the string form that includes parameters take.
 */
namespace Shared.Util;

public static class SupplierUtil
{
    public static readonly string[] Includes = ["SupplierProductTypes", "SupplierLayingHouses"];
}
