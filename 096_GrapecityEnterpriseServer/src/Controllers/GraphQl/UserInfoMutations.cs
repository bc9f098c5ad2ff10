/*
 * Defines GraphQL mutations that change the current user's own settings: whether a welcome page
 * shows at startup, and the preferred theme and language. Both resolvers take the same steps in
 * order. They read the arguments, open a storage session from the query context, and load the
 * caller's UserInfo envelope. They then assign the new values and save through a session from
 * Impersonate(Users.LocalAdmin), calling Update and ApplyChanges. Each returns true on success, or
 * null with an ExecutionError when the user has no UserInfo or the save throws
 * DatabaseAccessException.
 */
using GraphQL;
using GraphQL.Types;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Grapecity.Enterprise.Server.GraphQL;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{    
    public class UserInfoMutations : ObjectGraphType
    {
        public UserInfoMutations()
        {
            FieldAsync<BooleanGraphType>(
                "updateUserInfo",
                "Change user information that whether to load the welcome page.",
                new QueryArguments(
                    new QueryArgument<NonNullGraphType<BooleanGraphType>> { Name = "showWelcomeOnStartup", Description = "Whether the user needs to show welcome page on start up." }),
                async context =>
                {
                    // The schema makes showWelcomeOnStartup non-null, so the false default only
                    // applies if the argument is missing from the context.
                    var showWelcomeOnStartup = context.GetArgument<bool>("showWelcomeOnStartup", false);
                    var queryContext = (context.GetQueryContext() as QueryContext);

                    using var session = queryContext.GetStorageSession();

                    // 获取当前用户信息
                    var userInfoEnv = await UserType.GetUserInfoAsync(session);
                    // Without a UserInfo envelope there is nothing to update, so the resolver
                    // stops before any write.
                    if (userInfoEnv is null)
                    {
                        context.Errors.Add(new ExecutionError("User is not properly registered in the system."));
                        return null;
                    }

                    try
                    {
                        // The value is set on the loaded envelope before the impersonated session
                        // opens, and the catch below does not undo it.
                        userInfoEnv.Value.ShowWelcomeOnStartup = showWelcomeOnStartup;
                        // Declared with using var, the impersonated session is disposed at the end
                        // of the try block, after ApplyChanges.
                        using var localSession = session.Impersonate(Users.LocalAdmin);
                        localSession.Update(userInfoEnv);
                        localSession.ApplyChanges();
                    }
                    catch (DatabaseAccessException)
                    {
                        // Every DatabaseAccessException from the save is reported as missing
                        // permissions, whatever its cause.
                        context.Errors.Add(new ExecutionError("Access denied. You have no permissions."));
                        return null;
                    }
                    return true;
                });

            FieldAsync<BooleanGraphType>(
               "updatePreference",
               "Change user theme and user language. Please notice that the administrator's modification of the 'theme' only takes effect on the current portal website, and does not affect the background management website. If you want to modify the theme style of the background management website, you can modify it through the global them of the system. In addition, When administrator modifies the 'language' setting, it will take effect on both the portal website and the background management website.",
               new QueryArguments(
                   new QueryArgument<StringGraphType> { Name = "userTheme", Description = "User-defined theme" },
                   new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "userLanguage", Description = "User-defined language" }),
               async context =>
               {
                   // userTheme is optional; when it is omitted it stays null and is still assigned
                   // below, which replaces any stored theme with null.
                   var userTheme = context.GetArgument<string>("userTheme", null);
                   // userLanguage is non-null in the schema, so the null default is not reached
                   // through a request that passes validation.
                   var userLanguage = context.GetArgument<string>("userLanguage", null);
                   var queryContext = (context.GetQueryContext() as QueryContext);

                   using var session = queryContext.GetStorageSession();

                   // 获取当前用户信息
                   var userInfoEnv = await UserType.GetUserInfoAsync(session);
                   if (userInfoEnv is null)
                   {
                       context.Errors.Add(new ExecutionError("User is not properly registered in the system."));
                       return null;
                   }

                   // Unlike updateUserInfo's single flag, two values are assigned here and then
                   // saved together by one Update and ApplyChanges.
                   try
                   {
                       userInfoEnv.Value.UserTheme = userTheme;
                       userInfoEnv.Value.UserLanguage = userLanguage;
                       using var localSession = session.Impersonate(Users.LocalAdmin);
                       localSession.Update(userInfoEnv);
                       localSession.ApplyChanges();
                   }
                   catch (DatabaseAccessException)
                   {
                       // The same access-denied message as updateUserInfo is used for any storage
                       // failure in this save.
                       context.Errors.Add(new ExecutionError("Access denied. You have no permissions."));
                       return null;
                   }
                   return true;
               });
        }
    }
}
