namespace Shared.Util;

public static class GtinUtil
{
    /// <summary>
    /// GS1 modulo-10 check digit of a GTIN or SSCC without its last digit: the digits are weighted
    /// 3, 1, 3, ... from the right, and the check digit brings the sum up to a multiple of 10.
    /// </summary>
    public static int CalculateCheckDigit(string serial)
    {
        var sum = serial.Select((c, i) => (c - '0') * ((serial.Length - i) % 2 == 1 ? 3 : 1)).Sum();
        return (10 - sum % 10) % 10;
    }
}
