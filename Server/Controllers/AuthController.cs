/*
 * Exchanges a username and password for a signed JWT: Login checks the password against the stored
 * BCrypt hash from IUserService and returns the token string on success, and any failure gives
 * 401.
 */
namespace Server.Controllers;

[ApiControllerAttribute]
[Route("[controller]")]
public class AuthController : ControllerBase
{
    private readonly IConfiguration _configuration;
    private readonly IUserService _userService;
    private readonly string _jwtSecret = "your_secure_base64_encoded_key_hereyour_secure_base64_encoded_key_hereyour_secure_base64_encoded_key_hereyour_secure_base64_encoded_key_here";

    public AuthController(IConfiguration configuration, IUserService userService)
    {
        _configuration = configuration;
        _userService = userService;
        // A configured Jwt:Secret takes precedence over the field's initial value.
        _jwtSecret = configuration["Jwt:Secret"] ?? _jwtSecret;
    }

    [HttpPost("login")]
    public async Task<IActionResult> Login([FromBody] LoginModel login)
    {
        var isAuthenticated = await AuthenticateUser(login);

        if (isAuthenticated)
        {
            var token = GenerateJwtToken(login.Username);
            return Ok(token);
        }

        return Unauthorized();
    }
    
    private async Task<bool> AuthenticateUser(LoginModel login)
    {
        // Blank input, an unknown user or a user without a stored hash all fail before BCrypt
        // runs.
        if (string.IsNullOrWhiteSpace(login.Username) || string.IsNullOrWhiteSpace(login.Password))
        {
            return false;
        }

        var user = await _userService.FindByUsernameAsync(login.Username);
        
        if (user == null)
        {
            return false;
        }

        if (string.IsNullOrEmpty(user.Password))
        {
            return false;
        }

        // Verify hashes the supplied password with the salt and cost held in the stored hash and
        // compares the two results.
        return BCrypt.Net.BCrypt.Verify(login.Password, user.Password);
    }

    private string GenerateJwtToken(string username)
    {
        // The secret's UTF-8 bytes form the HMAC-SHA256 key; the token carries the username as sub
        // and a fresh jti per login, and it expires three hours after issue.
        var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_jwtSecret));
        var credentials = new SigningCredentials(key, SecurityAlgorithms.HmacSha256);

        var claims = new[]
        {
            new Claim("sub", username),
            new Claim("jti", Guid.NewGuid().ToString())
        };
    
        var token = new JwtSecurityToken(
            claims: claims,
            expires: DateTime.Now.AddHours(3),
            signingCredentials: credentials);

        return new JwtSecurityTokenHandler().WriteToken(token);
    }

}
