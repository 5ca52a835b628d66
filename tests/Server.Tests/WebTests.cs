/*
 * Calls the shared running server over HTTP. The home page must show the runtime version, and the
 * login endpoint must issue a JWT only for a stored user with the matching password.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Server.Services;
using Shared.Data.DbContexts;
using Shared.Data.Entities;

namespace Server.Tests;

[Collection("server")]
public class WebTests(ServerFixture server)
{
    [Fact]
    public async Task HomePage_ShowsTheVersion()
    {
        // The expected version comes from the server's own service, not a literal.
        var version = server.Services.GetRequiredService<IAppHelperService>().RuntimeVersion;

        Assert.Contains(version, await server.Http().GetStringAsync("/"));
    }

    /// <summary>
    /// Wrong password, unknown user, a blank password and an empty username must all give 401.
    /// </summary>
    [Theory]
    [InlineData("ana", "segredo", HttpStatusCode.OK)]
    [InlineData("ana", "errada", HttpStatusCode.Unauthorized)]
    [InlineData("ninguem", "segredo", HttpStatusCode.Unauthorized)]
    [InlineData("ana", " ", HttpStatusCode.Unauthorized)]
    [InlineData("", "segredo", HttpStatusCode.Unauthorized)]
    public async Task Login_NeedsAKnownUserAndTheRightPassword(string username, string password, HttpStatusCode status)
    {
        // The database is shared across cases and tests, so the user is added only if missing,
        // never twice.
        await using (var db = await server.Services.GetRequiredService<IDbContextFactory<AppDbContext>>().CreateDbContextAsync())
        {
            if (!await db.Users.AnyAsync(u => u.Username == "ana"))
            {
                // The stored password is a BCrypt hash, so the login has to verify against the
                // hash rather than compare text.
                db.Users.Add(new User { Username = "ana", Password = BCrypt.Net.BCrypt.HashPassword("segredo") });
                await db.SaveChangesAsync();
            }
        }

        var response = await server.Http().PostAsJsonAsync("/auth/login", new { username, password });

        Assert.Equal(status, response.StatusCode);
        // On success the body is the bare token, and its subject must be the username that logged
        // in.
        if (status == HttpStatusCode.OK) Assert.Equal(username, new JwtSecurityTokenHandler().ReadJwtToken(await response.Content.ReadAsStringAsync()).Subject);
    }
}
