/*
 * Builds and runs the web host. It registers controllers with a global authorization filter and
 * Newtonsoft JSON that keeps the declared property names, JWT bearer authentication, a singleton
 * AccountService and a typed B2B HTTP client. It then fills the static licence fields and the data
 * folder from configuration, opens and closes the store, and starts the pipeline.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json.Serialization;
using PelnoRel.Clients;
using PelnoRel.Services;
using RalnoRa.Data;
using RalnoRa.Utils;

namespace PelnoRel
{
    internal enum CertificatePurpose
    {
        All,
        HTTPS
    }
    internal enum EnsureCertificateResult
    {
        Succeeded = 1,
        ValidCertificatePresent,
        ErrorCreatingTheCertificate,
        ErrorSavingTheCertificateIntoTheCurrentUserPersonalStore,
        ErrorExportingTheCertificate,
        FailedToTrustTheCertificate,
        UserCancelledTrustStep
    }

    public class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var configuration = builder.Configuration;

            // Every action needs a token, but for the sign-in that opts out with AllowAnonymous.
            builder.Services.AddControllers(options => options.Filters.Add(new AuthorizeFilter()))
                .AddNewtonsoftJson(options => options.SerializerSettings.ContractResolver = new DefaultContractResolver());
            // Tokens are checked against the Jwt:Key signing key, but issuer and audience are not.
            // A missing key makes GetBytes throw when these options are first built.
            builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme)
                .AddJwtBearer(options => options.TokenValidationParameters = new TokenValidationParameters
                {
                    ValidateIssuer = false,
                    ValidateAudience = false,
                    IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(configuration["Jwt:Key"]))
                });
            builder.Services.AddSingleton<AccountService>();
            // XDB2BClientInterface resolves to XDB2BHttpClient, with BaseAddress taken from
            // B2B:BaseUrl.
            builder.Services.AddHttpClient<XDB2BClientInterface, XDB2BHttpClient>(client => client.BaseAddress = new Uri(configuration["B2B:BaseUrl"]));

            // Each public field gets the value of Licence:<field name>; for example, a field Key
            // reads Licence:Key. A null target works only for static fields, and an absent key
            // stores null.
            foreach (var field in typeof(XDLicence).GetFields())
            {
                field.SetValue(null, configuration["Licence:" + field.Name]);
            }

            // Path.Combine uses an absolute DataFolder value as it is.
            GlobalVars.DataFolder = Path.Combine(builder.Environment.ContentRootPath, configuration["DataFolder"]);
            // This runs before the host is built, so an exception from Open ends Main before any
            // request is served.
            Store.Open().Dispose();

            var app = builder.Build();
            // Authentication must run before authorization so the token's user is set when
            // authorization checks it.
            app.UseAuthentication();
            app.UseAuthorization();
            app.MapControllers();
            app.Run();
        }
    }
}
