namespace Shared.Data.Entities;

public class User : Entity
{
    public string Username { get; set; } = string.Empty;
    /// <summary>BCrypt hash of the password.</summary>
    public string? Password { get; set; }
}
