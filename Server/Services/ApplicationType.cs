namespace Server.Services;

/// <summary>The applications whose update packages the server relays to the terminals.</summary>
public enum ApplicationType
{
    PrintTerminal
}
