/*
 * Holds the API port; a port counts as valid only when above zero.
 */
namespace Server.Configuration;

public class ApiSettings
{
    public int Port { get; set; }

    public bool IsValid()
    {
        return Port > 0;
    }
}
