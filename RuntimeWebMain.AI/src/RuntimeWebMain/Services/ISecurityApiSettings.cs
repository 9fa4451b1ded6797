/*
 * Holds the JWT secret, accepted issuer and audience, and a switch for Swagger.
 */
namespace RuntimeWebMain.Services
{
    public interface ISecurityApiSettings
    {
        string JwtSecret { get; set; }
        string JwtValidIssuer { get; set; }
        string JwtValidAudience { get; set; }
        bool AlwaysUseSwagger { get; set; }
    }
}
