using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Extensions;

using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Identity.Database.Services;

/// <summary>
/// This a service for managing user properties.
/// </summary>
public class UserPropertyManagementService
    : ModelManagementServiceForDoubleKeysBase<string, string, UserPropertyModel, UserPropertyModel>,
      IUserPropertyManagementService
{
    /// <summary>
    /// The constructor of <see cref="UserPropertyManagementService"/>.
    /// </summary>
    /// <param name="dbContext">The database context instance associated with the database to be managed.</param>
    public UserPropertyManagementService(ISDbContext dbContext) : base(dbContext)
    {
    }

    /// <summary>
    /// This method asynchronously retrieves property values based on the property ID.
    /// </summary>
    /// <param name="propertyId">The Id of the property, to retrieve the related values.</param>
    /// <returns>A task containing a collection of distinct property values.</returns>
    public Task<IEnumerable<string>> GetPropertyValuesByIdAsync(string propertyId)
    {
        // AsEnumerable only changes the static type, so the query is not run inside Task.Run. It
        // runs when the caller enumerates the result, and DbContext must still be usable at that
        // point.
        return
            Task.Run(
                () => DbContext.UserProperties.AsNoTracking()
                               .Where(up => up.PropertyId == propertyId)
                               .Select(up => up.PropertyValue)
                               .Distinct()
                               .AsEnumerable()
                );
    }

    /// <summary>
    /// This method asynchronously retrieves property values based on the name of the property.
    /// </summary>
    /// <param name="propertyName">The name of the property to retrieve the related values.</param>
    /// <returns>A task containing a collection of distinct property values.</returns>
    public Task<IEnumerable<string>> GetPropertyValuesByNameAsync(string propertyName)
    {
        return
            Task.Run(
                () =>
                {
                    // A null or empty name returns an empty sequence without querying.
                    if (!string.IsNullOrEmpty(propertyName))
                    {
                        return
                            DbContext.UserProperties.AsNoTracking()
                                     .Include(up => up.Property)
                                     .Where(up => up.Property!.Name.ToUpper() == propertyName.ToUpper())
                                     .Select(up => up.PropertyValue)
                                     .Distinct()
                                     .AsEnumerable();
                    }

                    return Enumerable.Empty<string>();
                }
            );
    }

    /// <summary>
    /// This method asynchronously retrieves user properties based on the user Id.
    /// </summary>
    /// <param name="userId">The Id of the user, to retrieve the related properties.</param>
    /// <returns>
    /// A task containing a dictionary represents a collection of customize property infomation ( key: property name, value: property values).
    /// </returns>
    public Task<Dictionary<string, IEnumerable<string>>> GetUserPropertiesAsync(string userId)
    {
        // Every customize property becomes a key, even when the user has no value for it. Those
        // keys map to an empty sequence. ToDictionary throws if two properties share the same
        // Name.
        return
            Task.Run(
                () => DbContext.CustomizeProperties.AsNoTracking()
                               .Include(cp => cp.UserProperties)
                               .ToDictionary(
                                   cp => cp.Name,
                                   cp => cp.UserProperties.Where(up => up.UserId == userId)
                                           .Select(up => up.PropertyValue)
                                           .Distinct()
                                           .AsEnumerable()
                                )
                );
    }

    /// <summary>
    /// This method asynchronously retrieves user property values based on the user Id and property Id.
    /// </summary>
    /// <param name="userId">The Id of the user.</param>
    /// <param name="propertyId">The Id of the property.</param>
    /// <returns>A task containing the collection of distinct property values.</returns>
    public Task<IEnumerable<string>> GetUserPropertyByIdAsync(string userId, string propertyId)
    {
        return
            Task.Run(
                () => DbContext.UserProperties.AsNoTracking()
                               .Where(up => up.UserId == userId && up.PropertyId == propertyId)
                               .Select(up => up.PropertyValue)
                               .Distinct()
                               .AsEnumerable()
                );
    }

    /// <summary>
    /// This method asynchronously retrieves user property values based on the user Id and property name.
    /// </summary>
    /// <param name="userId">The Id of the user.</param>
    /// <param name="propertyName">The name of the property.</param>
    /// <returns>A task containing the collection of distinct property values.</returns>
    public Task<IEnumerable<string>?> GetUserPropertyByNameAsync(string userId, string propertyName)
    {
        return
            Task.Run(
                () =>
                {
                    // A null or empty userId or propertyName yields null, not an empty sequence as
                    // in GetPropertyValuesByNameAsync. Callers must check for null.
                    if (!string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(propertyName))
                    {
                        return
                            DbContext.UserProperties.Include(up => up.Property)
                                     .AsNoTracking()
                                     .Where(
                                          up => up.UserId == userId
                                                && up.Property!.Name.ToUpper() == propertyName.ToUpper()
                                      )
                                     .Select(up => up.PropertyValue)
                                     .Distinct()
                                     .AsEnumerable();
                    }

                    return null;
                }
            );
    }

    /// <summary>
    /// This method asynchronously updates user properties based on the user Id.
    /// </summary>
    /// <param name="userId">The Id of the user, to update the related properties.</param>
    /// <param name="properties">The dictionary of the specified user properties (key: the Id of the property, value: the values of the property).</param>
    /// <returns>The task representing the update operation.</returns>
    /// <exception cref="InvalidOperationException">
    /// Thrown this method if a property key does not exist in the customize properties collection,
    /// or when the property value is invalid.
    /// </exception>
    public async Task UpdateUserPropertiesByIdAsync(string userId, Dictionary<string, IEnumerable<string>> properties)
    {
        // Every key is checked before any row is removed. An unknown id or a disallowed value
        // throws, leaving stored rows unchanged and nothing saved.
        foreach (var item in properties)
        {
            var prop =
                await DbContext.CustomizeProperties.Include(cp => cp.AvailableValues).FirstOrDefaultAsync(cp => cp.Id == item.Key);

            if (prop == null)
            {
                throw new InvalidOperationException($"Customize property with id '{item.Key}' does not exist.");
            }

            // A property with no available values accepts any value. Blank or whitespace values
            // are ignored here and also skipped at insertion.
            if (!prop.AvailableValues.IsNullOrEmpty() && !item.Value.IsNullOrEmpty())
            {
                var availableValues = prop.AvailableValues.Select(av => av.Value);
                var invalidValue =
                    item.Value.Where(v => !string.IsNullOrWhiteSpace(v)).FirstOrDefault(v => !availableValues.Contains(v));

                if (invalidValue != null)
                {
                    throw new InvalidOperationException(
                        $"Invalid property value '{invalidValue}' detected for property '{prop.Name}'."
                    );
                }
            }
        }

        // This is a full replacement: every existing row of the user is removed, including
        // properties absent from the dictionary.
        var existingUserProps = DbContext.UserProperties.Where(up => up.UserId == userId);

        DbContext.UserProperties.RemoveRange(existingUserProps);

        // Blank values are dropped and duplicates collapsed per property. For example, ["a", "a",
        // " "] becomes one row with "a".
        var userPropsToUpdate =
            properties.SelectMany(p => (p.Value ?? Enumerable.Empty<string>()).Where(v => !string.IsNullOrWhiteSpace(v)).Distinct().Select(v => new UserPropertyModel(userId, p.Key, v)));
        await DbContext.UserProperties.AddRangeAsync(userPropsToUpdate);

        // Removal and insertion are committed by this one SaveChangesAsync call, so they are saved
        // together.
        await DbContext.SaveChangesAsync();
    }

    /// <summary>
    /// This method asynchronously updates user properties based on the user Id.
    /// </summary>
    /// <param name="userId">The Id of the user, to update the related properties.</param>
    /// <param name="properties">The dictionary of the specified user properties (key: name of the property, value: the values of the property).</param>
    /// <returns>The task representing the update operation.</returns>
    /// <exception cref="InvalidOperationException">
    /// Thrown this method if a property name does not exist in the customize properties collection,
    /// or when the property value is invalid.
    /// </exception>
    public async Task UpdateUserPropertiesByNameAsync(string userId, Dictionary<string, IEnumerable<string>> properties)
    {
        // Maps property Id to the filtered values, so rows are stored by Id even though input is
        // keyed by name.
        var propIdValuesDict = new Dictionary<string, IEnumerable<string>>();
        foreach (var item in properties)
        {
            // The lookup is case-insensitive. Two input keys differing only in case resolve to the
            // same prop.Id, and Add then throws ArgumentException.
            var prop =
                await DbContext.CustomizeProperties.Include(cp => cp.AvailableValues).FirstOrDefaultAsync(cp => cp.Name.ToUpper() == item.Key.ToUpper());

            if (prop == null)
            {
                throw new InvalidOperationException($"Customize property '{item.Key}' does not exist.");
            }

            // The property is still validated to exist. Its old values are deleted below and none
            // are added, which clears it.
            if (item.Value.IsNullOrEmpty())
            {
                continue;
            }

            // This sequence is deferred and is evaluated again when the rows are built.
            var values = item.Value.Where(v => !string.IsNullOrWhiteSpace(v)).Distinct();

            if (!prop.AvailableValues.IsNullOrEmpty())
            {
                var availableValues = prop.AvailableValues.Select(av => av.Value);
                // With duplicates already removed, the first value not in the allowed list is
                // reported.
                var invalidValue = values.FirstOrDefault(v => !availableValues.Contains(v));

                if (invalidValue != null)
                {
                    throw new InvalidOperationException(
                        $"Invalid property value '{invalidValue}' detected for property '{item.Key}'."
                    );
                }
            }

            propIdValuesDict.Add(prop.Id, values);
        }

        // As in the by-id update, all of the user's rows are removed, not only those named in the
        // input.
        var existingUserProps = DbContext.UserProperties.Where(up => up.UserId == userId);

        DbContext.UserProperties.RemoveRange(existingUserProps);

        // When every entry was empty, only the removal is saved.
        if (propIdValuesDict.Any())
        {
            var userPropsToUpdate = propIdValuesDict.SelectMany(p => p.Value.Select(v => new UserPropertyModel(userId, p.Key, v)));
            await DbContext.UserProperties.AddRangeAsync(userPropsToUpdate);
        }

        await DbContext.SaveChangesAsync();
    }
}
