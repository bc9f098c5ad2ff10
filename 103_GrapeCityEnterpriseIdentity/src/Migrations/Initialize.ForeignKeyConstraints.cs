/*
 * Builds the primary and foreign keys for five tables whose rows belong to an API scope or a
 * client, run from inside CreateTable calls. Each constraints method takes the table builder for
 * an anonymous column type T and names columns by string. KeyColumn and KeyColumns turn those
 * strings into the lambda expressions that Entity Framework Core's builder needs to find columns.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;
using System;
using System.Linq.Expressions;

namespace GrapeCity.Enterprise.Identity.Migrations
{
    public partial class Initialize : Migration
    {
        private sealed partial class ou
        {
            /// <summary>
            /// Called with the builder for the api_scope_claims table; T must have properties named
            /// api_scope_name and type.
            /// </summary>
            internal void ApiScopeClaimsConstraints<T>(CreateTableBuilder<T> table)
            {
                // The composite key allows one row per claim type in each scope, so a repeated
                // pair is rejected.
                table.PrimaryKey("PK_api_scope_claims", KeyColumns<T>("api_scope_name", "type"));
                // With cascade, deleting a row in api_scopes also deletes its claim rows, matched
                // on api_scope_name equal to name.
                table.ForeignKey(
                    name: "FK_api_scope_claims_api_scopes_api_scope_name",
                    column: KeyColumn<T>("api_scope_name"),
                    principalTable: "api_scopes",
                    principalColumn: "name",
                    onDelete: ReferentialAction.Cascade);
            }

            /// <summary>
            /// The same pattern as above, with client_id referencing clients.client_id and type
            /// completing the key.
            /// </summary>
            internal void ClientClaimsConstraints<T>(CreateTableBuilder<T> table)
            {
                table.PrimaryKey("PK_client_claims", KeyColumns<T>("client_id", "type"));
                table.ForeignKey(
                    name: "FK_client_claims_clients_client_id",
                    column: KeyColumn<T>("client_id"),
                    principalTable: "clients",
                    principalColumn: "client_id",
                    onDelete: ReferentialAction.Cascade);
            }

            /// <summary>
            /// The key pairs client_id with origin, so one client cannot list the same origin
            /// twice.
            /// </summary>
            internal void ClientCorsOriginsConstraints<T>(CreateTableBuilder<T> table)
            {
                table.PrimaryKey("PK_client_cors_origins", KeyColumns<T>("client_id", "origin"));
                table.ForeignKey(
                    name: "FK_client_cors_origins_clients_client_id",
                    column: KeyColumn<T>("client_id"),
                    principalTable: "clients",
                    principalColumn: "client_id",
                    onDelete: ReferentialAction.Cascade);
            }

            /// <summary>
            /// The key pairs client_id with grant_type, so each client holds each grant type at
            /// most once.
            /// </summary>
            internal void ClientGrantTypesConstraints<T>(CreateTableBuilder<T> table)
            {
                table.PrimaryKey("PK_client_grant_types", KeyColumns<T>("client_id", "grant_type"));
                table.ForeignKey(
                    name: "FK_client_grant_types_clients_client_id",
                    column: KeyColumn<T>("client_id"),
                    principalTable: "clients",
                    principalColumn: "client_id",
                    onDelete: ReferentialAction.Cascade);
            }

            /// <summary>
            /// The key pairs client_id with provider; deleting a client removes all its restriction
            /// rows.
            /// </summary>
            internal void ClientIdentityProviderRestrictionsConstraints<T>(CreateTableBuilder<T> table)
            {
                table.PrimaryKey("PK_client_identity_provider_restrictions", KeyColumns<T>("client_id", "provider"));
                table.ForeignKey(
                    name: "FK_client_identity_provider_restrictions_clients_client_id",
                    column: KeyColumn<T>("client_id"),
                    principalTable: "clients",
                    principalColumn: "client_id",
                    onDelete: ReferentialAction.Cascade);
            }

            /// <summary>
            /// Builds the expression x =&gt; x.column for one column name.
            /// </summary>
            private static Expression<Func<T, object>> KeyColumn<T>(string column)
            {
                // Expression.Property throws if T has no property with this exact name, so a
                // misspelled column fails when the migration runs.
                var x = Expression.Parameter(typeof(T), "x");
                return Expression.Lambda<Func<T, object>>(Expression.Property(x, column), x);
            }

            /// <summary>
            /// Builds x =&gt; new Tuple(x.first, x.second), packing two columns into one
            /// object-returning lambda. The argument order sets the key order.
            /// </summary>
            private static Expression<Func<T, object>> KeyColumns<T>(string first, string second)
            {
                var x = Expression.Parameter(typeof(T), "x");
                var a = Expression.Property(x, first);
                var b = Expression.Property(x, second);
                // The tuple is closed over the two property types. For example, two string columns
                // give Tuple<string, string>.
                var pair = typeof(Tuple<,>).MakeGenericType(a.Type, b.Type);
                // The constructor is looked up with those same two types, so it always matches the
                // arguments a and b.
                return Expression.Lambda<Func<T, object>>(
                    Expression.New(pair.GetConstructor(new[] { a.Type, b.Type }), a, b),
                    x);
            }
        }
    }
}
