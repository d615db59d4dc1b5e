/*
 * Integration tests drive sign-in strategies through the authentication manager on services from
 * the shared master fixture, and check the resulting states, cookies, claims, lockout counts and
 * Login audit rows, and then the directory settings, LDAP sign-in and directory group sync. Each
 * test opens a DI scope, and Request gives that scope its own HttpContext so cookie sign-ins have
 * a response to write Set-Cookie headers to. SignIn sends every attempt with the same context,
 * whose tag reappears in the success audit comment. AuditAsync reads the audit rows back by name,
 * and CreatingTicketAsync runs the OpenID ticket handler against a stub user info endpoint.
 */
using System.Net;
using System.Security.Claims;
using System.Text.Json;
using GalmeRo.BusinessLogic.Abstractions.Auth;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.UserAuth;
using GalmeRo.Common.ViewModels;
using GalmeRo.Infrastructure.EntityFramework;
using GalmeRo.Infrastructure.UserAuth;
using GalmeRo.UserAuthentication.Core.Models.StepResults;
using GalmeRo.UserAuthentication.Core;
using GalmeRo.UserAuthentication.Strategies.OpenId;
using Microsoft.AspNetCore.Authentication.OAuth;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace GalmeRo.Tests;

/// <summary>
/// J5 (sign-in pipeline) and J6 (Active Directory settings and group sync). The directory is the Samba AD
/// domain controller that tests/ldap/seed.sh starts on 127.0.0.1:389.
/// </summary>
[Collection(nameof(MasterCollection))]
public class SignInJobsTests(MasterFixture master)
{
    [Fact]
    public async Task J5_local_password_signs_in_refuses_wrong_passwords_locks_out_and_audits_every_attempt()
    {
        using var scope = master.Services.CreateScope();
        var sp = Request(scope);
        var users = sp.GetRequiredService<IUserWriteService>();
        var ann = new MasterAppUser { UserName = "ann", Email = "ann@galmero.test" };
        var ben = new MasterAppUser { UserName = "ben", Email = "ben@galmero.test" };
        Assert.True((await users.CreateAsync(ann, "Ann-Pass1!", false)).Succeeded);
        Assert.True((await users.CreateAsync(ben, "Ben-Pass1!", false)).Succeeded);
        var methods = sp.GetRequiredService<IAuthenticationMethodManager>();
        // The registration order of the strategies is pinned here, so adding or reordering a
        // strategy registration fails this assertion.
        Assert.Equal(
            new[] { AuthenticationMethod.Default, AuthenticationMethod.Ldap, AuthenticationMethod.LocalActiveDirectory, AuthenticationMethod.Kerberos, AuthenticationMethod.WindowsAutoLogon, AuthenticationMethod.OAuth },
            methods.Strategies.Select(s => s.Method));
        // In this state only the local strategy is asserted active for credential logins, no
        // auto-logon strategy is active, and asking for the OAuth strategy returns null, while
        // Default resolves.
        Assert.Contains(AuthenticationMethod.Default, (await methods.GetActiveStrategiesAsync(requiresCredentials: true)).Select(s => s.Method));
        Assert.Empty(await methods.GetActiveAutoLogonStrategiesAsync());
        Assert.Null(await methods.GetStrategyAsync(AuthenticationMethod.OAuth));
        var local = (await methods.GetStrategyAsync(AuthenticationMethod.Default))!;

        // Sign in by user name and by e-mail: the cookie is issued and the method is kept as a claim.
        var byName = await SignIn(sp, local, "ann", "Ann-Pass1!");
        // Comparing tuples checks the state and the user id in one assertion; a null CurrentUser
        // gives a null id and fails it.
        Assert.Equal((AuthenticationState.Success, ann.Id), (byName.State, byName.CurrentUser?.Id));
        // The identity application cookie shows up only because Request gave this scope an
        // HttpContext whose response the sign-in writes to.
        Assert.Contains(".AspNetCore.Identity.Application=", sp.GetRequiredService<IHttpContextAccessor>().HttpContext!.Response.Headers.SetCookie.ToString());
        Assert.Equal(AuthenticationState.Success, (await SignIn(sp, local, "ann@galmero.test", "Ann-Pass1!")).State);
        Assert.Contains((await sp.GetRequiredService<IClaimService>().GetClaimsAsync(ann.Id)), c => c.Type == "AuthenticationMethod" && c.Value == "Default");
        // An unknown login gives NotFound rather than InvalidLoginPassword, and it is still
        // audited under the typed name, as the audit checks below show.
        Assert.Equal(AuthenticationState.NotFound, (await SignIn(sp, local, "nobody", "x")).State);

        // Wrong passwords count up to the configured limit; the last one locks ben, then even his right password is refused.
        var lockout = sp.GetRequiredService<IOptions<IdentityOptions>>().Value.Lockout;
        var security = sp.GetRequiredService<SecurityConfiguration>();
        // SecurityConfiguration stores the lockout length in minutes, so it is converted to a
        // TimeSpan before being compared with the identity lockout options.
        Assert.Equal((security.MaxFailedLoginAttempts, TimeSpan.FromMinutes(security.UserLockoutMinutes)), (lockout.MaxFailedAccessAttempts, lockout.DefaultLockoutTimeSpan));
        // The loop runs one fewer time than the limit. With a limit of 5, attempts 1 to 4 each
        // return InvalidLoginPassword and leave the failed count at 1 to 4, and the fifth wrong
        // attempt after the loop returns LockedOut.
        for (var attempt = 1; attempt < lockout.MaxFailedAccessAttempts; attempt++)
        {
            Assert.Equal(AuthenticationState.InvalidLoginPassword, (await SignIn(sp, local, "ben", "wrong")).State);
            Assert.Equal(attempt, await sp.GetRequiredService<IUserReadService>().GetAccessFailedCountAsync(ben.Id));
        }
        Assert.Equal(AuthenticationState.LockedOut, (await SignIn(sp, local, "ben", "wrong")).State);
        // While ben is locked, the correct password is refused with the same state as a wrong one.
        Assert.Equal(AuthenticationState.LockedOut, (await SignIn(sp, local, "ben", "Ben-Pass1!")).State);
        var lockedUntil = (await sp.GetRequiredService<IUserReadService>().FindByIdAsync(ben.Id))!.LockoutEnd!.Value;
        // The lockout end must fall within one minute below the configured span from now, which
        // leaves room for the time the test has taken since the lock.
        Assert.InRange(lockedUntil - DateTimeOffset.UtcNow, lockout.DefaultLockoutTimeSpan - TimeSpan.FromMinutes(1), lockout.DefaultLockoutTimeSpan);
        // Lockout is per user: ann still signs in after ben is locked.
        Assert.Equal(AuthenticationState.Success, (await SignIn(sp, local, "ann", "Ann-Pass1!")).State);
        var signedIn = await sp.GetRequiredService<ISignInStateService>().GetAllLoginUsers();
        Assert.Contains(ann.Id, signedIn);
        Assert.DoesNotContain(ben.Id, signedIn);

        var audit = await AuditAsync(sp, "ann", "ben", "nobody");
        // Three successes for ann: by user name, by e-mail, and after ben's lockout.
        Assert.Equal(3, audit.Count(a => a.Comment == "User successfully logged in. [galmero-tests]" && a.ChangedObjectName == "ann"));
        Assert.Contains(audit, a => a.ChangedObjectName == "nobody" && a.Section == nameof(Sections.UserAuthenticationFail));
        // Only the wrong attempts made before the limit are logged as incorrect passwords. The
        // attempt that reaches the limit is logged as locked out, together with the later
        // correct-password attempt, which gives the two locked-out rows.
        Assert.Equal(lockout.MaxFailedAccessAttempts - 1, audit.Count(a => a.ChangedObjectName == "ben" && a.Comment!.EndsWith("Incorrect password.")));
        Assert.Equal(2, audit.Count(a => a.ChangedObjectName == "ben" && a.Comment!.EndsWith("is locked out.")));
    }

    [Fact]
    public async Task J5_single_sign_on_strategies_answer_with_their_challenge_and_the_desktop_code_round_trips()
    {
        using var scope = master.Services.CreateScope();
        var sp = Request(scope);
        // ToDictionary throws on a duplicate key, so this also requires exactly one strategy per
        // method.
        var strategies = sp.GetRequiredService<IAuthenticationMethodManager>().Strategies.ToDictionary(s => s.Method);

        // No Negotiate ticket on the request: Kerberos asks for one; so do Windows (no request) and OpenID (no external cookie).
        var kerberos = await SignIn(sp, strategies[AuthenticationMethod.Kerberos], "", "");
        Assert.Equal((AuthenticationState.ChallengeRequired, "KerberosAuthentication"), (kerberos.State, kerberos.ChallengeScheme));
        var openId = await SignIn(sp, strategies[AuthenticationMethod.OAuth], "", "");
        Assert.Equal((AuthenticationState.ChallengeRequired, "oauth"), (openId.State, openId.ChallengeScheme));
        // One of these challenge attempts leaves a Login audit row with an empty name and the
        // comment "Auto logon".
        Assert.Contains((await AuditAsync(sp, "")), a => a.Comment == "Auto logon");
        // With the HttpContext cleared, the Windows strategy sees no request. It is called
        // directly rather than through the manager and still names Negotiate as its challenge.
        sp.GetRequiredService<IHttpContextAccessor>().HttpContext = null;
        var windows = await strategies[AuthenticationMethod.WindowsAutoLogon].ResolveUserAsync(Context("", ""));
        Assert.Equal("Negotiate", windows.ChallengeScheme);

        var sso = sp.GetRequiredService<IDesktopSsoService>();
        // Only an absolute URL in the desktop scheme counts as a desktop redirect; an https URL
        // that merely contains the scheme text and a relative path are both refused.
        Assert.True(sso.IsDesktopSsoRedirect("evvivio-studio://callback?x=1"));
        Assert.False(sso.IsDesktopSsoRedirect("https://galmero.test/evvivio-studio"));
        Assert.False(sso.IsDesktopSsoRedirect("evvivio-studio/relative"));
        var userId = Guid.NewGuid().ToString();
        // The code is unprotected with a time-limited protector of the same purpose and yields the
        // user id back. A protector with any other purpose throws a CryptographicException,
        // because data protection keys are isolated by purpose.
        var protector = sp.GetRequiredService<IDataProtectionProvider>().CreateProtector("DesktopSso.AuthorizationCode").ToTimeLimitedDataProtector();
        Assert.Equal(userId, protector.Unprotect(sso.GenerateAuthCode(userId)));
        Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() =>
            sp.GetRequiredService<IDataProtectionProvider>().CreateProtector("Other").ToTimeLimitedDataProtector().Unprotect(sso.GenerateAuthCode(userId)));

        // OpenID: on the provider's callback the ticket handler takes the name and e-mail from the user info endpoint (a
        // refusal fails the ticket) into the external cookie; the next request signs in the user linked to that name.
        string cookie;
        var linked = new MasterAppUser { UserName = "oid-user" };
        using (var callbackScope = master.Services.CreateScope())
        {
            var callback = Request(callbackScope);
            var handler = callback.GetRequiredService<OpenIdAuthenticationTicketHandler>();
            // A 401 from the user info endpoint makes the handler set a failure result on the
            // context instead of building an identity.
            Assert.NotNull((await CreatingTicketAsync(callback, handler, HttpStatusCode.Unauthorized, "{}")).Result?.Failure);
            // preferred_username fills both the name identifier and the name claim, and email
            // fills the e-mail claim.
            var ticket = await CreatingTicketAsync(callback, handler, HttpStatusCode.OK, "{\"preferred_username\":\"oid.ann\",\"email\":\"ann@oid.test\"}");
            Assert.Equal(("oid.ann", "oid.ann", "ann@oid.test"),
                (ticket.Identity!.FindFirst(ClaimTypes.NameIdentifier)?.Value, ticket.Identity.Name, ticket.Identity.FindFirst(ClaimTypes.Email)?.Value));
            Assert.True((await callback.GetRequiredService<IUserWriteService>().CreateAsync(linked, "Oid-Pass1!", false)).Succeeded);
            // Linking ties the local user oid-user to the external name oid.ann, which is the name
            // identifier the ticket carries.
            await callback.GetRequiredService<IAuthService>().AddOpenIdAuthentication(linked, "oid.ann");
            var http = callback.GetRequiredService<IHttpContextAccessor>().HttpContext!;
            await http.SignInAsync(IdentityConstants.ExternalScheme, ticket.Principal!);
            // Only the part before the first ';' is kept, that is the name=value pair, because
            // attributes such as path and expiry do not belong in a Cookie request header.
            cookie = http.Response.Headers.SetCookie.ToString().Split(';')[0];
        }
        using var nextScope = master.Services.CreateScope();
        var next = Request(nextScope);
        next.GetRequiredService<IHttpContextAccessor>().HttpContext!.Request.Headers.Cookie = cookie;
        // Single also requires exactly one OAuth strategy.
        var openIdStrategy = next.GetRequiredService<IAuthenticationMethodManager>().Strategies.Single(s => s.Method == AuthenticationMethod.OAuth);
        var external = await SignIn(next, openIdStrategy, "", "");
        Assert.Equal((AuthenticationState.Success, linked.Id), (external.State, external.CurrentUser?.Id));
    }

    [Fact]
    public async Task J5_J6_directory_settings_are_saved_encrypted_then_LDAP_signs_in_linked_users_and_group_sync_follows_the_directory()
    {
        // The same view model is saved again later with the lockout protection flag turned on, so
        // every other setting stays the same between the two saves.
        var directory = new ActiveDirectorySettingsViewModel
        {
            LdapEnabled = true, LdapController = "127.0.0.1", LdapPort = "389", LdapDomain = "galmero.test",
            LdapBindingId = "Administrator", LdapBindingSecret = "Adm1n-Pass!",
        };
        using (var scope = master.Services.CreateScope())
        {
            // As the start does: another test of the collection may have emptied the database (and its key) since.
            await scope.ServiceProvider.GetRequiredService<ICredentialManager>().EnsureCredentialInfoExistAsync();
            var settings = scope.ServiceProvider.GetRequiredService<IActiveDirectorySettingsService>();
            await settings.UpdateAsync(directory);
            await using var db = await scope.ServiceProvider.GetRequiredService<IDbContextProvider>().GetContextAsync();
            var stored = await db.Set<Setting>().AsNoTracking().SingleAsync(s => s.SettingType == SettingType.LdapBindingSecret);
            // The stored row differs from the plain secret, while the settings service reads it
            // back in plain form, so the secret is encrypted at rest and decrypted on read.
            Assert.NotEqual("Adm1n-Pass!", stored.Value);
            Assert.Equal("Adm1n-Pass!", (await settings.GetSettingsDictAsync())[SettingType.LdapBindingSecret].Setting.Value);
            Assert.Equal("127.0.0.1", (await settings.GetByTypeAsync(SettingType.LdapController)).Value);
        }

        using var requestScope = master.Services.CreateScope();
        var sp = Request(requestScope);
        var ldap = sp.GetRequiredService<LdapProvider>();
        // Disabled accounts (carol) are left out of the directory's user list.
        var directoryUsers = await ldap.GetActiveDirectoryUsersAsync();
        // Intersecting with the three expected names makes the check ignore any other accounts in
        // the directory, and Order sorts the result to match the expected array.
        Assert.Equal(new[] { "galmero.test\\alice", "galmero.test\\bob" },
            directoryUsers.Values.Intersect(new[] { "galmero.test\\alice", "galmero.test\\bob", "galmero.test\\carol" }).Order());
        var linked = new Dictionary<string, MasterAppUser>();
        foreach (var name in new[] { "alice", "bob", "carol" })
        {
            var user = new MasterAppUser { UserName = "ad-" + name };
            Assert.True((await sp.GetRequiredService<IUserWriteService>().CreateAsync(user, "Local-Pass1!", false)).Succeeded);
            // A non-empty key is required for carol as well, so looking up the provider key by
            // name also finds disabled accounts.
            var key = await ldap.GetAdUserProviderKeyAsync(name);
            Assert.False(string.IsNullOrEmpty(key));
            // Each local user gets a local password and is linked to the directory account by its
            // provider key and its domain-qualified name.
            await sp.GetRequiredService<IAuthService>().AddActiveDirectoryAuthentication(user, key, "galmero.test\\" + name);
            linked[name] = user;
        }

        var methods = sp.GetRequiredService<IAuthenticationMethodManager>();
        Assert.Contains(AuthenticationMethod.Ldap, (await methods.GetActiveStrategiesAsync(requiresCredentials: true)).Select(s => s.Method));
        var strategy = (await methods.GetStrategyAsync(AuthenticationMethod.Ldap))!;
        var alice = await SignIn(sp, strategy, "alice", "Al1ce-Pass!");
        Assert.Equal((AuthenticationState.Success, linked["alice"].Id), (alice.State, alice.CurrentUser?.Id));
        // Both a plain name and a domain-qualified name sign in.
        Assert.Equal(AuthenticationState.Success, (await SignIn(sp, strategy, "galmero.test\\bob", "B0b-Pass!")).State);
        Assert.Equal(AuthenticationState.InvalidLoginPassword, (await SignIn(sp, strategy, "alice", "wrong")).State);
        // carol's correct directory password is still refused, because her directory account is
        // disabled.
        Assert.Equal(AuthenticationState.InvalidLoginPassword, (await SignIn(sp, strategy, "carol", "Car0l-Pass!")).State);
        // Assert.Single with a predicate requires exactly one matching row. In protected mode the
        // row carries the login as typed, "alice".
        Assert.Single(await AuditAsync(sp, "alice"), a => a.Comment == "Invalid login attempt with username/email: 'alice'. Incorrect password.");

        // With the lockout protection of directory accounts turned off, the account is looked up first and its password checked after.
        using (var unprotectedScope = master.Services.CreateScope())
        {
            directory.TurnOffAdUserLockoutProtection = true;
            await unprotectedScope.ServiceProvider.GetRequiredService<IActiveDirectorySettingsService>().UpdateAsync(directory);
            // A fresh scope resolves the strategy after the update, so it picks up the changed
            // flag.
            var next = Request(unprotectedScope);
            var unprotected = (await next.GetRequiredService<IAuthenticationMethodManager>().GetStrategyAsync(AuthenticationMethod.Ldap))!;
            var again = await SignIn(next, unprotected, "alice", "Al1ce-Pass!");
            Assert.Equal((AuthenticationState.Success, linked["alice"].Id), (again.State, again.CurrentUser?.Id));
            Assert.Equal(AuthenticationState.InvalidLoginPassword, (await SignIn(next, unprotected, "alice", "wrong")).State);
            // In this mode the failed attempt is audited under the local user name ad-alice,
            // because the account is looked up before the password is checked.
            Assert.Single(await AuditAsync(next, "ad-alice"), a => a.Comment == "Invalid login attempt with username/email: 'alice'. Incorrect password.");
            // Because the lookup comes first, an unknown name gives NotFound even with a password
            // that is valid elsewhere.
            Assert.Equal(AuthenticationState.NotFound, (await SignIn(next, unprotected, "nobody", "Al1ce-Pass!")).State);
        }

        // J6: the directory group Operators holds alice and the disabled carol; the sync puts only alice in the linked group.
        Assert.Contains("galmero.test\\Operators", await ldap.GetAdGroupsAsync("Operat"));
        var groups = sp.GetRequiredService<IUserGroupsService>();
        var operators = await groups.CreateAsync(new UserGroup { Name = "galmero.test\\Operators", IsActiveDirectoryGroup = true });
        var others = await groups.CreateAsync(new UserGroup { Name = "galmero.test\\Nobody", IsActiveDirectoryGroup = true });
        // bob is put in Operators by hand even though the directory group does not hold him, so
        // the sync must remove him.
        await sp.GetRequiredService<IUsersService>().UpdateUserGroupAsync([Guid.Parse(linked["bob"].Id)], operators.Id);
        Assert.True(await sp.GetRequiredService<IActiveDirectoryGroupsSynchronizer>().SynchronizeGroupsAsync());
        await using var context = await sp.GetRequiredService<IDbContextProvider>().GetContextAsync();
        // Both groups are read: the expected single row shows that bob was removed, carol was not
        // added and Nobody stayed empty.
        var members = await context.Set<UserGroupUser>().Where(m => m.UserGroupId == operators.Id || m.UserGroupId == others.Id)
            .Select(m => new { m.UserGroupId, m.UserId }).ToListAsync();
        Assert.Equal(new[] { new { UserGroupId = operators.Id, UserId = Guid.Parse(linked["alice"].Id) } }, members);
    }

    /// <summary>
    /// A request of its own for the scope: the cookie sign-in writes to its response.
    /// </summary>
    private static IServiceProvider Request(IServiceScope scope)
    {
        // RequestServices is the scope's provider, so services resolved through the HttpContext
        // come from the same scope as the test's own services.
        scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = new DefaultHttpContext { RequestServices = scope.ServiceProvider };
        return scope.ServiceProvider;
    }

    /// <summary>
    /// The arguments after the password are false, the client address and the tag that the success
    /// audit comment ends with.
    /// </summary>
    private static AuthenticationContext Context(string login, string password) => new(login, password, false, "127.0.0.1", "galmero-tests");

    /// <summary>
    /// Every attempt goes through the manager rather than the strategy, so each one leaves the
    /// audit rows that the tests check.
    /// </summary>
    private static Task<AuthenticationResult> SignIn(IServiceProvider sp, IAuthenticationStrategy strategy, string login, string password) =>
        sp.GetRequiredService<IAuthenticationManager>().TryAuthenticateAsync(strategy, Context(login, password));

    private static async Task<OAuthCreatingTicketContext> CreatingTicketAsync(IServiceProvider sp, OpenIdAuthenticationTicketHandler handler, HttpStatusCode status, string userInfo)
    {
        // The endpoint URL is never reached over the network, because the HttpClient below is
        // built on the in-process UserInfoEndpoint handler.
        var options = new OAuthOptions { UserInformationEndpoint = "http://127.0.0.1/userinfo" };
        // The token response carries the access token "token-1", the only bearer token the stub
        // endpoint accepts. The using statement disposes the JsonDocument once the handler has
        // run.
        using var tokens = JsonDocument.Parse("{\"access_token\":\"token-1\"}");
        var context = new OAuthCreatingTicketContext(new ClaimsPrincipal(new ClaimsIdentity("oauth")), new AuthenticationProperties(),
            new DefaultHttpContext { RequestServices = sp }, new Microsoft.AspNetCore.Authentication.AuthenticationScheme("oauth", null, typeof(OAuthHandler<OAuthOptions>)), options,
            new HttpClient(new UserInfoEndpoint(status, userInfo)), OAuthTokenResponse.Success(tokens), JsonDocument.Parse("{}").RootElement);
        // The handler either adds the user info claims to context.Identity or sets a failure on
        // context.Result; callers inspect both.
        await handler.OnCreatingTicket(context);
        return context;
    }

    /// <summary>
    /// The provider's user info endpoint: answers the bearer token "token-1" only.
    /// </summary>
    private sealed class UserInfoEndpoint(HttpStatusCode status, string json) : HttpMessageHandler
    {
        /// <summary>
        /// Any other or missing bearer token gets 403, and the given JSON body is returned whatever
        /// the status.
        /// </summary>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
            Task.FromResult(new HttpResponseMessage(request.Headers.Authorization?.Parameter == "token-1" ? status : HttpStatusCode.Forbidden)
            {
                Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json"),
            });
    }

    private static async Task<List<AuditLog>> AuditAsync(IServiceProvider sp, params string[] names)
    {
        await using var db = await sp.GetRequiredService<IDbContextProvider>().GetContextAsync();
        // Only Login actions count, and the names array is turned into an IN filter on the changed
        // object name.
        return await db.Set<AuditLog>().AsNoTracking().Where(a => a.Action == LoggableAction.Login && names.Contains(a.ChangedObjectName)).ToListAsync();
    }
}
