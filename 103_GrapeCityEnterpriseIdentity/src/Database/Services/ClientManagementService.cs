/*
 * Reads and writes client records and their child rows (grant types, scopes, claims, CORS origins,
 * redirect URIs, post-logout redirect URIs, identity provider restrictions) through the shared EF
 * Core context held by the base class. Read methods load a client with its child collections
 * through Include and turn each entity into a ClientBizModel with ToBizModel. The search methods
 * filter, sort, count and page the results. Write methods only stage changes on the context
 * through private Add* or Update* helpers, then call SaveChangesAsync once at the end. The child
 * rows therefore go to the database in the same call as the parent client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Models;
using GrapeCity.Enterprise.Identity.Services;

namespace GrapeCity.Enterprise.Identity.Database.Services;

/// <summary>
/// Implementation of client management service.
/// </summary>
public class ClientManagementService : ModelManagementServiceBase<string, ClientModel, ClientBizModel>, IClientManagementService
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public ClientManagementService(ISDbContext dbContext) : base(dbContext)
    {
    }

    /// <summary>
    /// Get all <see cref="ClientBizModel"/> models.
    /// </summary>
    public override Task<IEnumerable<ClientBizModel>> GetAllBizModelsAsync(Func<ClientModel, bool> predicate = null)
    {
        // Task.Run only builds the query on a pool thread; the returned sequence is deferred, so
        // the database is read when the caller enumerates it, and the context must still be alive
        // then.
        return Task.Run(() =>
        {
            // AsNoTracking leaves the loaded entities detached, so changes to them are not saved
            // by this context; the Include calls fill the child collections that ToBizModel reads.
            var clients = DbContext.Clients
                .AsNoTracking()
                .Include(c => c.AllowedGrantTypes)
                .Include(c => c.AllowedScopes)
                .Include(c => c.Claims)
                .Include(c => c.AllowedCorsOrigins)
                .Include(c => c.RedirectUris)
                .Include(c => c.PostLogoutRedirectUris);
            // predicate is a Func, not an Expression, so Where(predicate) binds to
            // Enumerable.Where: every client row with its children is read and the filter runs in
            // memory.
            if (predicate != null)
            {
                return clients
                    .Where(predicate)
                    .Select(c => c.ToBizModel());
            }
            // AsEnumerable only changes the static type; no query runs until the caller iterates
            // the result.
            return clients.Select(c => c.ToBizModel()).AsEnumerable();
        });
    }

    /// <summary>
    /// Find <see cref="ClientBizModel"/> model with the given key.
    /// </summary>
    public override Task<ClientBizModel> FindBizModelAsync(string key)
    {
        // This query is tracked and runs right away through FirstOrDefault; when no ClientId
        // equals key, the null-conditional returns null instead of converting.
        return Task.Run(() => DbContext.Clients
            .Include(c => c.AllowedGrantTypes)
            .Include(c => c.AllowedScopes)
            .Include(c => c.Claims)
            .Include(c => c.AllowedCorsOrigins)
            .Include(c => c.RedirectUris)
            .Include(c => c.PostLogoutRedirectUris)
            .FirstOrDefault(c => c.ClientId == key)?.ToBizModel());
    }

    /// <summary>
    /// Get client by id.
    /// </summary>
    private async Task<ClientModel> GetClientAsync(string id)
    {
        // FindAsync matches id against the entity key and checks already-tracked entities before
        // querying; child collections are not loaded; a missing client becomes an
        // InvalidOperationException, so callers never receive null.
        var client = await DbContext.Clients.FindAsync(id) ??
                      throw new InvalidOperationException($"Client with id '{id}' does not exist.");
        return client;
    }

    /// <summary>
    /// Enable a client.
    /// </summary>
    public async Task EnableAsync(string id, bool enable)
    {
        var client = await GetClientAsync(id);
        // Writes only when the flag actually changes, so enabling an already enabled client causes
        // no database call.
        if (client.Enabled != enable)
        {
            client.Enabled = enable;
            // Update marks the tracked entity as modified so SaveChangesAsync writes it.
            DbContext.Clients.Update(client);
            await DbContext.SaveChangesAsync();
        }
    }

    /// <summary>
    /// Find client by name.
    /// </summary>
    public Task<ClientBizModel> FindByNameAsync(string name)
    {
        // A null or whitespace name returns null without touching the database.
        return Task.Run(() =>
        {
            if (!string.IsNullOrWhiteSpace(name))
            {
                // The name is matched without regard to case by upper-casing both sides, and rows
                // with a null ClientName are skipped. If several clients differ only in case, the
                // first row returned wins; for example "Portal" and "PORTAL" both match "portal".
                return DbContext.Clients
                    .Include(c => c.AllowedGrantTypes)
                    .Include(c => c.AllowedScopes)
                    .Include(c => c.Claims)
                    .Include(c => c.AllowedCorsOrigins)
                    .Include(c => c.RedirectUris)
                    .Include(c => c.PostLogoutRedirectUris)
                    .FirstOrDefault(c => c.ClientName != null && c.ClientName.ToUpper() == name.ToUpper())?.ToBizModel();
            }
            return null;
        });
    }

    /// <summary>
    /// Search the service.
    /// </summary>
    public override Task<ModelSearchResponse<ClientModel>> SearchAsync(SearchModel search, Func<ClientModel, bool> predicate = null)
    {
        // Returns raw ClientModel entities, unlike SearchBizModelsAsync, which converts them.
        return Task.Run(() =>
        {
            // The two branches share the type IEnumerable<ClientModel>, so every later Where,
            // OrderBy, Count and Skip runs in memory over all client rows loaded with their
            // children. The predicate, as a Func, is also applied in memory.
            var clients = predicate == null ?
                          DbContext.Clients
                              .AsNoTracking()
                              .Include(c => c.AllowedGrantTypes)
                              .Include(c => c.AllowedScopes)
                              .Include(c => c.AllowedCorsOrigins)
                              .Include(c => c.RedirectUris)
                              .Include(c => c.PostLogoutRedirectUris)
                              .Include(c => c.Claims) :
                          DbContext.Clients
                              .AsNoTracking()
                              .Include(c => c.AllowedGrantTypes)
                              .Include(c => c.AllowedScopes)
                              .Include(c => c.AllowedCorsOrigins)
                              .Include(c => c.RedirectUris)
                              .Include(c => c.PostLogoutRedirectUris)
                              .Include(c => c.Claims)
                              .Where(predicate);
            // The text search upper-cases the term and checks it as a substring of the name, the
            // id and any non-null description. For example, "web" matches a ClientId of
            // "MyWebApp".
            if (!string.IsNullOrWhiteSpace(search.SearchText))
            {
                var upperSearchText = search.SearchText.ToUpper();
                clients = clients.Where(c => c.ClientName.ToUpper().Contains(upperSearchText) ||
                                             c.ClientId.ToUpper().Contains(upperSearchText) ||
                                             (c.Description != null && c.Description.ToUpper().Contains(upperSearchText))).AsEnumerable();
            }

            if (!string.IsNullOrWhiteSpace(search.OrderBy))
            {
                // The OrderBy text is turned into a property getter; if none is returned, the
                // current order is kept. Any OrderType other than ASC sorts descending.
                var orderExpression = FunctionBuilderService.BuildGetPropertyFunc<ClientModel>(search.OrderBy);
                if (orderExpression != null)
                {
                    clients = search.OrderType == OrderType.ASC ?
                              clients.OrderBy(orderExpression) :
                              clients.OrderByDescending(orderExpression);
                }
            }

            // The count is taken before paging, so it holds the total number of matches. Because
            // clients is deferred, the pipeline is enumerated here and again by ToList, and each
            // enumeration runs the database query.
            var totalRowsCount = clients.Count();
            // Paging applies only when Paging is true and both PageNumber and PageSize are
            // positive; a null value compares as false. Otherwise every match is returned. For
            // example, page 3 with size 20 skips 40 and takes 20.
            if (search.Paging != null && (bool)search.Paging)
            {
                // require paging
                if (search.PageNumber > 0 && search.PageSize > 0)
                {
                    // valid paging data
                    clients = clients
                        .Skip((search.PageNumber.Value - 1) * search.PageSize.Value)
                        .Take(search.PageSize.Value);
                }
            }

            // The response carries the original search, the unpaged total and the current page.
            return new ModelSearchResponse<ClientModel>(search, totalRowsCount, clients.ToList());
        });
    }

    /// <summary>
    /// Search the service and get biz models.
    /// </summary>
    public override Task<ModelSearchResponse<ClientBizModel>> SearchBizModelsAsync(SearchModel search, Func<ClientModel, bool> predicate = null)
    {
        // Follows the same in-memory filter, sort, count and page pipeline as SearchAsync, but
        // converts only the paged entities to biz models.
        return Task.Run(() =>
        {
            var clients = predicate == null ?
                          DbContext.Clients
                              .AsNoTracking()
                              .Include(c => c.AllowedGrantTypes)
                              .Include(c => c.AllowedScopes)
                              .Include(c => c.AllowedCorsOrigins)
                              .Include(c => c.RedirectUris)
                              .Include(c => c.PostLogoutRedirectUris)
                              .Include(c => c.Claims) :
                          DbContext.Clients
                              .AsNoTracking()
                              .Include(c => c.AllowedGrantTypes)
                              .Include(c => c.AllowedScopes)
                              .Include(c => c.AllowedCorsOrigins)
                              .Include(c => c.RedirectUris)
                              .Include(c => c.PostLogoutRedirectUris)
                              .Include(c => c.Claims)
                              .Where(predicate);
            // Case-insensitive substring match on name, id and description, as in SearchAsync.
            if (!string.IsNullOrWhiteSpace(search.SearchText))
            {
                var upperSearchText = search.SearchText.ToUpper();
                clients = clients.Where(c => c.ClientName.ToUpper().Contains(upperSearchText) ||
                                             c.ClientId.ToUpper().Contains(upperSearchText) ||
                                             (c.Description != null && c.Description.ToUpper().Contains(upperSearchText))).AsEnumerable();
            }

            // Sorting is skipped when no getter can be built from the OrderBy text.
            if (!string.IsNullOrWhiteSpace(search.OrderBy))
            {
                var orderExpression = FunctionBuilderService.BuildGetPropertyFunc<ClientModel>(search.OrderBy);
                if (orderExpression != null)
                {
                    clients = search.OrderType == OrderType.ASC ?
                              clients.OrderBy(orderExpression) :
                              clients.OrderByDescending(orderExpression);
                }
            }

            // The total is counted before Skip and Take so the caller can compute the page count.
            var totalRowsCount = clients.Count();
            // Both PageNumber and PageSize must be positive before paging applies.
            if (search.Paging != null && (bool)search.Paging)
            {
                // require paging
                if (search.PageNumber > 0 && search.PageSize > 0)
                {
                    // valid paging data
                    clients = clients
                        .Skip((search.PageNumber.Value - 1) * search.PageSize.Value)
                        .Take(search.PageSize.Value);
                }
            }

            // ToBizModel runs only on the rows of the current page.
            return new ModelSearchResponse<ClientBizModel>(search, totalRowsCount, clients.Select(c => c.ToBizModel()).ToList());
        });
    }

    /// <summary>
    /// Init client secret.
    /// </summary>
    public async Task<string> UpdateSecretAsync(string id, string secret = null)
    {
        var client = await GetClientAsync(id);
        // A null or empty secret is replaced by SecretGenerator.RandomSecret(32); otherwise the
        // caller's value is kept.
        secret = string.IsNullOrEmpty(secret) ? SecretGenerator.RandomSecret(32) : secret;
        client.ClientSecret = secret;
        DbContext.Clients.Update(client);
        await DbContext.SaveChangesAsync();
        // Returns the value that was stored, so a caller can show the generated secret once.
        return secret;
    }

    /// <summary>
    /// Append client grant types.
    /// </summary>
    private async Task AddClientGrantTypes(string clientId, IEnumerable<string> grantTypes)
    {
        // A null or empty list adds nothing. AddRangeAsync only stages Added rows; nothing is
        // written until the caller's SaveChangesAsync, and values are added as given, with no
        // blank or duplicate filtering.
        if (!grantTypes.IsNullOrEmpty())
        {
            // Each grant type string becomes a row keyed by clientId.
            var codes = grantTypes.Select(g => new ClientGrantTypeModel(clientId, g));
            await DbContext.ClientGrantTypes.AddRangeAsync(codes);
        }
    }

    /// <summary>
    /// Append scopes.
    /// </summary>
    private async Task AddClientScopes(string clientId, IEnumerable<string> scopes)
    {
        // Null or empty scopes stage nothing.
        if (!scopes.IsNullOrEmpty())
        {
            var clientScopes = scopes.Select(s => new ClientScopeModel(clientId, s));
            await DbContext.ClientScopes.AddRangeAsync(clientScopes);
        }
    }

    /// <summary>
    /// Append claims.
    /// </summary>
    private async Task AddClientClaims(string clientId, IDictionary<string, string> claims)
    {
        if (!claims.IsNullOrEmpty())
        {
            // Each dictionary entry becomes one claim row, with the key as the type and the value
            // as the value.
            var clientClaims = claims.Select(c => new ClientClaimModel(clientId, c.Key, c.Value));
            await DbContext.ClientClaims.AddRangeAsync(clientClaims);
        }
    }

    /// <summary>
    /// Append cors origins.
    /// </summary>
    private async Task AddClientCorsOrigins(string clientId, IEnumerable<string> corsOrigins)
    {
        // Null or empty origins stage nothing.
        if (!corsOrigins.IsNullOrEmpty())
        {
            var clientCorsOrigins = corsOrigins.Select(o => new ClientCorsOriginModel(clientId, o));
            await DbContext.ClientCorsOrigins.AddRangeAsync(clientCorsOrigins);
        }
    }

    /// <summary>
    /// Append redirect uris.
    /// </summary>
    private async Task AddClientRedirectUris(string clientId, IEnumerable<string> redirectUris)
    {
        // Null or empty URIs stage nothing.
        if (!redirectUris.IsNullOrEmpty())
        {
            var clientRedirectUris = redirectUris.Select(r => new ClientRedirectUriModel(clientId, r));
            await DbContext.ClientRedirectUris.AddRangeAsync(clientRedirectUris);
        }
    }

    /// <summary>
    /// Append post logout redirect uris.
    /// </summary>
    private async Task AddClientPostLogoutRedirectUris(string clientId, IEnumerable<string> postLogoutRedirectUris)
    {
        // Null or empty URIs stage nothing.
        if (!postLogoutRedirectUris.IsNullOrEmpty())
        {
            var clientPostLogoutRedirectUris = postLogoutRedirectUris.Select(r => new ClientPostLogoutRedirectUriModel(clientId, r));
            await DbContext.ClientPostLogoutRedirectUris.AddRangeAsync(clientPostLogoutRedirectUris);
        }
    }

    /// <summary>
    /// Append identity provider restriction.
    /// </summary>
    private async Task AddClientIdentityProviderRestrictions(string clientId, IEnumerable<string> providers)
    {
        // Null or empty provider lists stage nothing.
        if (!providers.IsNullOrEmpty())
        {
            var clientIdPRestrictions = providers.Select(p => new ClientIdPRestrictionModel(clientId, p));
            await DbContext.ClientIdentityProviderRestrictions.AddRangeAsync(clientIdPRestrictions);
        }
    }

    /// <summary>
    /// Add client using biz model.
    /// </summary>
    public async Task<string> AddClientUsingBizModelAsync(ClientBizModel model)
    {
        // The ClientId of the converted entity is the foreign key given to every child row below.
        var client = model.ToClientModel();
        // AddAsync only stages the client. The child rows are staged after it, and all of them are
        // written by the single SaveChangesAsync below.
        await DbContext.Clients.AddAsync(client);
        await AddClientGrantTypes(client.ClientId, model.AllowedGrantTypes);
        await AddClientScopes(client.ClientId, model.AllowedScopes);
        await AddClientClaims(client.ClientId, model.Claims);
        await AddClientCorsOrigins(client.ClientId, model.AllowedCorsOrigins);
        await AddClientRedirectUris(client.ClientId, model.RedirectUris);
        await AddClientPostLogoutRedirectUris(client.ClientId, model.PostLogoutRedirectUris);
        await AddClientIdentityProviderRestrictions(client.ClientId, model.IdentityProviderRestrictions);
        // Writes the client and all staged child rows in one call; until then nothing reaches the
        // database.
        await DbContext.SaveChangesAsync();
        // Returns the ClientId, as produced by ToClientModel.
        return client.ClientId;
    }

    /// <summary>
    /// Update client grant types.
    /// </summary>
    private async Task UpdateClientGrantTypesAsync(string clientId, IEnumerable<string> grantTypes)
    {
        // Grant types are replaced wholesale: every existing row for the client is removed, then
        // each non-blank input value is added. For example, existing {code} with input {code,
        // implicit} deletes code, then adds code and implicit.
        DbContext.ClientGrantTypes.RemoveRange(DbContext.ClientGrantTypes.Where(g => g.ClientId == clientId));
        await DbContext.ClientGrantTypes.AddRangeAsync(grantTypes.Where(g => !string.IsNullOrWhiteSpace(g))
                                                       .Select(g => new ClientGrantTypeModel(clientId, g)));
    }

    /// <summary>
    /// Update client scopes.
    /// </summary>
    private async Task UpdateClientScopesAsync(string clientId, IEnumerable<string> scopes)
    {
        // An empty or null scope list removes all of the client's scopes.
        if (scopes.IsNullOrEmpty())
        {
            DbContext.ClientScopes.RemoveRange(DbContext.ClientScopes.Where(s => s.ClientId == clientId));
        }
        else
        {
            // Builds the upper-cased, non-blank input set used to decide which stored scopes
            // survive.
            var upperScopes = scopes.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.ToUpper());
            // Marks for removal each stored scope whose upper-cased value is not in the input.
            var removeRange = DbContext.ClientScopes.Where(s => s.ClientId == clientId && !upperScopes.Contains(s.Scope.ToUpper()));
            // Adds each non-blank input scope that has no stored row matching it without regard to
            // case. The check reads the database, not staged rows, so a value repeated in the
            // input is added once per occurrence. For example, existing {openid, Profile} with
            // input {OPENID, email} removes Profile, keeps openid as stored and adds email.
            var appendRange = scopes.Where(s => !string.IsNullOrWhiteSpace(s) &&
                                                !DbContext.ClientScopes.Any(cs => cs.ClientId == clientId && cs.Scope != null && cs.Scope.ToUpper() == s.ToUpper()))
                                    .Select(s => new ClientScopeModel(clientId, s));
            // The removal and append sets are deferred queries, evaluated here and again when they
            // are staged; both see the database before SaveChangesAsync.
            if (removeRange.Any())
            {
               DbContext.ClientScopes.RemoveRange(removeRange);
            }

            if (appendRange.Any())
            {
                await DbContext.ClientScopes.AddRangeAsync(appendRange);
            }
        }
    }

    /// <summary>
    /// Update client claims.
    /// </summary>
    private async Task UpdateClientClaimsAsync(string clientId, IDictionary<string, string> claims)
    {
        // An empty or null dictionary removes all of the client's claims.
        if (claims.IsNullOrEmpty())
        {
            DbContext.ClientClaims.RemoveRange(DbContext.ClientClaims.Where(c => c.ClientId == clientId));
        }
        else
        {
            // Claims are matched on exact Type. Stored types missing from the keys are removed.
            var removeRange = DbContext.ClientClaims.Where(c => c.ClientId == clientId && !claims.Keys.Contains(c.Type));
            // AsEnumerable moves the value comparison into memory so the dictionary can be
            // indexed, and ToList materializes tracked entities so they can be edited below. For
            // example, a stored role=user with input role=admin is selected here.
            var updateRange = DbContext.ClientClaims.Where(c => c.ClientId == clientId && claims.Keys.Contains(c.Type)).AsEnumerable().Where(c => claims[c.Type] != c.Value).ToList();
            // Adds each key that has no stored claim of that type, with the value from the
            // dictionary.
            var appendRange = claims.Where(c => !DbContext.ClientClaims.Any(cc => cc.ClientId == clientId && cc.Type == c.Key))
                                      .Select(c => new ClientClaimModel(clientId, c.Key, c.Value));
            if (removeRange.Any())
            {
                DbContext.ClientClaims.RemoveRange(removeRange);
            }

            if (updateRange.Any())
            {
                foreach (var item in updateRange)
                {
                    // Copies the incoming value onto the tracked claim entity.
                    item.Value = claims[item.Type];
                }

                // UpdateRange marks the edited claims as modified.
                DbContext.ClientClaims.UpdateRange(updateRange);
            }

            if (appendRange.Any())
            {
                await DbContext.ClientClaims.AddRangeAsync(appendRange);
            }
        }
    }

    /// <summary>
    /// Update client cors origins.
    /// </summary>
    private async Task UpdateClientCorsOrigins(string clientId, IEnumerable<string> corsOrigins)
    {
        // An empty or null origin list removes all of the client's origins.
        if (corsOrigins.IsNullOrEmpty())
        {
            DbContext.ClientCorsOrigins.RemoveRange(DbContext.ClientCorsOrigins.Where(o => o.ClientId == clientId));
        }
        else
        {
            var upperCorsOrigins = corsOrigins.Where(o => !string.IsNullOrWhiteSpace(o)).Select(o => o.ToUpper());
            // Marks for removal each stored origin whose upper-cased value is not in the non-blank
            // input.
            var removeRange = DbContext.ClientCorsOrigins.Where(o => o.ClientId == clientId && !upperCorsOrigins.Contains(o.Origin.ToUpper()));
            // Adds each non-blank origin with no case-insensitive stored match; the lookup reads
            // the database, so repeated input values are each added.
            var appendRange = corsOrigins.Where(g => !string.IsNullOrWhiteSpace(g) &&
                                                     !DbContext.ClientCorsOrigins.Any(cg => cg.ClientId == clientId && cg.Origin != null && cg.Origin.ToUpper() == g.ToUpper()))
                                          .Select(g => new ClientCorsOriginModel(clientId, g));
            if (removeRange.Any())
            {
                DbContext.ClientCorsOrigins.RemoveRange(removeRange);
            }

            if (appendRange.Any())
            {
                await DbContext.ClientCorsOrigins.AddRangeAsync(appendRange);
            }
        }
    }

    /// <summary>
    /// Update client redirect uris.
    /// </summary>
    private async Task UpdateClientRedirectUris(string clientId, IEnumerable<string> redirectUris)
    {
        // An empty or null list removes all redirect URIs.
        if (redirectUris.IsNullOrEmpty())
        {
            DbContext.ClientRedirectUris.RemoveRange(DbContext.ClientRedirectUris.Where(r => r.ClientId == clientId));
        }
        else
        {
            var upperRedirectUris = redirectUris.Where(r => !string.IsNullOrWhiteSpace(r)).Select(r => r.ToUpper());
            // Redirect URIs are compared without regard to case; stored URIs absent from the input
            // are removed.
            var removeRange = DbContext.ClientRedirectUris.Where(r => r.ClientId == clientId && !upperRedirectUris.Contains(r.RedirectUri.ToUpper()));
            // Appends each non-blank input URI that is not already stored, comparing without
            // regard to case.
            var appendRange = redirectUris.Where(r => !string.IsNullOrWhiteSpace(r) &&
                                                      !DbContext.ClientRedirectUris.Any(cr => cr.ClientId == clientId &&
                                                                                              cr.RedirectUri != null &&
                                                                                              cr.RedirectUri.ToUpper() == r.ToUpper()))
                                           .Select(r => new ClientRedirectUriModel(clientId, r));
            if (removeRange.Any())
            {
                DbContext.ClientRedirectUris.RemoveRange(removeRange);
            }

            if (appendRange.Any())
            {
                await DbContext.ClientRedirectUris.AddRangeAsync(appendRange);
            }
        }
    }

    /// <summary>
    /// Update post logout redirect uris.
    /// </summary>
    private async Task UpdateClientPostLogoutRedirectUris(string clientId, IEnumerable<string> postLogoutRedirectUris)
    {
        // An empty or null list removes all post-logout redirect URIs.
        if (postLogoutRedirectUris.IsNullOrEmpty())
        {
            DbContext.ClientPostLogoutRedirectUris.RemoveRange(DbContext.ClientPostLogoutRedirectUris.Where(r => r.ClientId == clientId));
        }
        else
        {
            var upperPostLogoutRedirectUris = postLogoutRedirectUris.Where(r => !string.IsNullOrWhiteSpace(r)).Select(r => r.ToUpper());
            // Stored URIs whose upper-cased value is not among the non-blank inputs are removed.
            var removeRange = DbContext.ClientPostLogoutRedirectUris.Where(r => r.ClientId == clientId && !upperPostLogoutRedirectUris.Contains(r.PostLogoutRedirectUri.ToUpper()));
            // Appends each input value that has no case-insensitive stored match; this filter does
            // not drop blank strings.
            var appendRange = postLogoutRedirectUris.Where(r => !DbContext.ClientPostLogoutRedirectUris.Any(cr => cr.ClientId == clientId &&
                                                                                                                  cr.PostLogoutRedirectUri != null &&
                                                                                                                  cr.PostLogoutRedirectUri.ToUpper() == r.ToUpper()))
                                                    .Select(r => new ClientPostLogoutRedirectUriModel(clientId, r));
            if (removeRange.Any())
            {
                DbContext.ClientPostLogoutRedirectUris.RemoveRange(removeRange);
            }

            if (appendRange.Any())
            {
                await DbContext.ClientPostLogoutRedirectUris.AddRangeAsync(appendRange);
            }
        }
    }

    /// <summary>
    /// Update client identity provider restrictions.
    /// </summary>
    private async Task UpdateClientIdentityProviderRestrictions(string clientId, IEnumerable<string> identityProviderRestrictions)
    {
        // An empty or null list removes all provider restrictions.
        if (identityProviderRestrictions.IsNullOrEmpty())
        {
            DbContext.ClientIdentityProviderRestrictions.RemoveRange(DbContext.ClientIdentityProviderRestrictions.Where(i => i.ClientId == clientId));
        }
        else
        {
            var upperRestrictions = identityProviderRestrictions.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.ToUpper());
            // Stored rows with a null Provider are kept; the others are removed when their
            // upper-cased provider is not in the input.
            var removeRange = DbContext.ClientIdentityProviderRestrictions.Where(p => p.ClientId == clientId &&
                                                                                      p.Provider != null &&
                                                                                      !upperRestrictions.Contains(p.Provider.ToUpper()));
            // Appends each input provider with no case-insensitive stored match; this filter does
            // not drop blank strings.
            var appendRange = identityProviderRestrictions.Where(p => !DbContext.ClientIdentityProviderRestrictions.Any(cp => cp.ClientId == clientId &&
                                                                                                                              cp.Provider != null &&
                                                                                                                              cp.Provider.ToUpper() == p.ToUpper()))
                                                         .Select(p => new ClientIdPRestrictionModel(clientId, p));
            if (removeRange.Any())
            {
                DbContext.ClientIdentityProviderRestrictions.RemoveRange(removeRange);
            }

            if (appendRange.Any())
            {
                await DbContext.ClientIdentityProviderRestrictions.AddRangeAsync(appendRange);
            }
        }
    }

    /// <summary>
    /// Update client using biz model.
    /// </summary>
    public async Task UpdateClientUsingBizModelAsync(ClientModel client, ClientBizModel model)
    {
        // Copies the biz model onto the entity and marks it modified. The helpers below only stage
        // child changes, and their lookups read the database state as it was before this call.
        DbContext.Clients.Update(client.CopyFromBizModel(model, false));
        await UpdateClientGrantTypesAsync(client.ClientId, model.AllowedGrantTypes);
        await UpdateClientScopesAsync(client.ClientId, model.AllowedScopes);
        await UpdateClientClaimsAsync(client.ClientId, model.Claims);
        await UpdateClientCorsOrigins(client.ClientId, model.AllowedCorsOrigins);
        await UpdateClientRedirectUris(client.ClientId, model.RedirectUris);
        await UpdateClientPostLogoutRedirectUris(client.ClientId, model.PostLogoutRedirectUris);
        await UpdateClientIdentityProviderRestrictions(client.ClientId, model.IdentityProviderRestrictions);
        // One save writes the client fields and all reconciled child rows together.
        await DbContext.SaveChangesAsync();
    }
}
