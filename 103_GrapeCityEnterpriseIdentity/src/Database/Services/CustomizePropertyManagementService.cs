/*
 * Reads, adds and updates custom properties together with their allowed-value rows, and keeps the
 * users' stored values for those properties consistent with them. The update methods work in four
 * steps. They load the stored property, reject a rename that clashes case-insensitively with
 * another property, and compare the requested allowed values with the stored ones. They then sync
 * the allowed-value rows and remove user property rows that no longer fit. Those rows are values
 * outside the allowed list, or extra values per user once a property stops being multivalued. The
 * private helpers only stage changes on the shared DbContext, and each public mutating method
 * commits everything with one SaveChangesAsync at its end.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Extensions;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;

namespace GrapeCity.Enterprise.Identity.Database.Services;

public class CustomizePropertyManagementService : ModelManagementServiceBase<string, CustomizePropertyModel, CustomizePropertyBizModel>, ICustomizePropertyManagementService
{
    public CustomizePropertyManagementService(ISDbContext dbContext) : base(dbContext)
    {
    }

    /// <summary>
    /// The predicate is a Func rather than an expression, so filtering runs in memory over every
    /// loaded property. The sequence is not materialized here, so the query executes when the
    /// caller enumerates it.
    /// </summary>
    public override Task<IEnumerable<CustomizePropertyBizModel>> GetAllBizModelsAsync(Func<CustomizePropertyModel, bool> predicate = null)
    {
        return Task.Run(() =>
        {
            if (predicate != null)
            {
                return DbContext.CustomizeProperties.AsNoTracking().Include(cp => cp.AvailableValues).Where(predicate).Select(cp => cp.ToBizModel());
            }

            return DbContext.CustomizeProperties.AsNoTracking().Include(cp => cp.AvailableValues).Select(cp => cp.ToBizModel());
        });
    }

    /// <summary>
    /// Unlike GetAllBizModelsAsync, this query is tracked. It returns null when no property has the
    /// given Id.
    /// </summary>
    public override Task<CustomizePropertyBizModel> FindBizModelAsync(string key)
    {
        return Task.Run(() =>
        {
            return DbContext.CustomizeProperties.Include(cp => cp.AvailableValues).FirstOrDefault(cp => cp.Id == key)?.ToBizModel();
        });
    }

    /// <summary>
    /// The property and its value rows are staged and then committed by a single save.
    /// </summary>
    public override async Task AddAsync(CustomizePropertyModel model)
    {
        await DbContext.CustomizeProperties.AddAsync(model);
        if (!model.AvailableValues.IsNullOrEmpty())
        {
            await DbContext.CustomizePropertyAvailableValues.AddRangeAsync(model.AvailableValues);
        }

        await DbContext.SaveChangesAsync();
    }

    /// <summary>
    /// Does nothing for a null or empty input. Otherwise it stages all properties and all their
    /// value rows before one save, so they are written together.
    /// </summary>
    public override async Task AddRangeAsync(IEnumerable<CustomizePropertyModel> models)
    {
        if (models.IsNullOrEmpty())
        {
            return;
        }

        await DbContext.CustomizeProperties.AddRangeAsync(models);
        await DbContext.CustomizePropertyAvailableValues.AddRangeAsync(models.SelectMany(m => m.AvailableValues));
        await DbContext.SaveChangesAsync();
    }

    /// <summary>
    /// Goes through the business-model UpdateAsync, so the name clash check and the user value
    /// cleanup apply here too.
    /// </summary>
    public override async Task UpdateAsync(CustomizePropertyModel model)
    {
        await UpdateAsync(model.ToBizModel());
    }

    /// <summary>
    /// UpdateRange marks the models as modified without the name checks or user value cleanup that
    /// UpdateAsync performs. Only the value rows are synced, per model, through the model-typed
    /// overload.
    /// </summary>
    public override async Task UpdateRangeAsync(IEnumerable<CustomizePropertyModel> models)
    {
        if (models.IsNullOrEmpty())
        {
            return;
        }

        DbContext.CustomizeProperties.UpdateRange(models);
        foreach (var model in models)
        {
            await UpdateAvailableValuesAsync(model.Id, model.AvailableValues);
        }
        await DbContext.SaveChangesAsync();
    }

    public Task<CustomizePropertyBizModel> FindByNameAsync(string name)
    {
        return Task.Run(() =>
        {
            // Both sides are upper-cased, so the match ignores case, and only the first match is
            // used. Its values are loaded by a second query and appended to AvailableValues.
            var customizeProperty = DbContext.CustomizeProperties.FirstOrDefault(p => p.Name != null && p.Name.ToUpper() == name.ToUpper());
            if (customizeProperty != null)
            {
                foreach (var v in DbContext.CustomizePropertyAvailableValues.Where(p => p.CustomizePropertyId == customizeProperty.Id))
                {
                    customizeProperty.AvailableValues.Add(v);
                }
            }
            return customizeProperty?.ToBizModel();
        });
    }

    /// <summary>
    /// Returns true when exactly one side is empty, when the counts differ, or when some value in
    /// v1 is missing from v2. For example, stored {A,B} against requested {B,A} gives false, and
    /// stored {A,B} against requested {A,C} gives true because B is missing. Two empty sides give
    /// false.
    /// </summary>
    private bool NeedUpdateCustomPropertyAvailableValues(IEnumerable<CustomizePropertyAvailableValueModel> v1, IEnumerable<CustomizePropertyAvailableValueModel> v2)
    {
        if (v1.IsNullOrEmpty() && !v2.IsNullOrEmpty() || !v1.IsNullOrEmpty() && v2.IsNullOrEmpty())
        {
            return true;
        }

        if (!v1.IsNullOrEmpty() && !v2.IsNullOrEmpty())
        {
            return v1.Count() != v2.Count() || v1.Any(a => !v2.Any(b => a.Value == b.Value));
        }

        return false;
    }

    /// <summary>
    /// Only stages changes. It removes stored rows for this id whose value is not requested and
    /// adds the requested models that are not yet stored. Both queries are deferred and run against
    /// the database before any save, so the Any checks and the actual calls see the same rows.
    /// </summary>
    private async Task UpdateAvailableValuesAsync(string id, IEnumerable<CustomizePropertyAvailableValueModel> values)
    {
        if (values.IsNullOrEmpty())
        {
            DbContext.CustomizePropertyAvailableValues.RemoveRange(DbContext.CustomizePropertyAvailableValues.Where(v => v.CustomizePropertyId == id));
        }
        else
        {
            var valueStrings = values.Select(vv => vv.Value).ToList();
            var valuesToDelete = DbContext.CustomizePropertyAvailableValues.Where(v => v.CustomizePropertyId == id && !valueStrings.Contains(v.Value));
            var valuesToAdd = values.Where(v => !DbContext.CustomizePropertyAvailableValues.Any(vv => vv.CustomizePropertyId == id && vv.Value == v.Value));
            if (valuesToDelete.Any())
            {
                DbContext.CustomizePropertyAvailableValues.RemoveRange(valuesToDelete);
            }
            if (valuesToAdd.Any())
            {
                await DbContext.CustomizePropertyAvailableValues.AddRangeAsync(valuesToAdd);
            }
        }
    }

    /// <summary>
    /// This overload takes plain strings and creates new value models for the missing ones. For
    /// example, stored {A,B} with requested {B,C} deletes A, adds C and leaves B untouched.
    /// </summary>
    private async Task UpdateAvailableValuesAsync(string id, IEnumerable<string> values)
    {
        if (values.IsNullOrEmpty())
        {
            DbContext.CustomizePropertyAvailableValues.RemoveRange(DbContext.CustomizePropertyAvailableValues.Where(v => v.CustomizePropertyId == id));
        }
        else
        {
            var valuesToDelete = DbContext.CustomizePropertyAvailableValues.Where(v => v.CustomizePropertyId == id && !values.Contains(v.Value));
            var valuesToAdd = values.Where(v => !DbContext.CustomizePropertyAvailableValues.Any(av => av.CustomizePropertyId == id && av.Value == v))
                .Select(v => new CustomizePropertyAvailableValueModel(id, v));
            if (valuesToDelete.Any())
            {
                DbContext.CustomizePropertyAvailableValues.RemoveRange(valuesToDelete);
            }
            if (valuesToAdd.Any())
            {
                await DbContext.CustomizePropertyAvailableValues.AddRangeAsync(valuesToAdd);
            }
        }
    }

    /// <summary>
    /// An empty list is treated as allowing any value, so nothing is removed. Otherwise it removes
    /// the user rows whose non-null value is outside the list. For example, allowed {Red,Blue} with
    /// user values Red, Green and null removes only the Green row.
    /// </summary>
    private async Task ClearAllInvalidPropertyValuesAsync(string propId, IEnumerable<string> availableValues)
    {
        if (availableValues.IsNullOrEmpty())
        {
            return;
        }
        var userProperties = await DbContext.UserProperties.Where(up => up.PropertyId == propId && up.PropertyValue != null && !availableValues.Contains(up.PropertyValue)).ToListAsync();
        if (userProperties.Any())
        {
            DbContext.UserProperties.RemoveRange(userProperties);
        }
    }

    private async Task ClearAllPropertyValuesExceptTheFirstOneAsync(string propId)
    {
        // Groups this property's rows by user so that each user keeps one row. No ordering is
        // applied, so the surviving row follows the order the database returns.
        var userPropertyGroups = (await DbContext.UserProperties.Where(up => up.PropertyId == propId)
            .GroupBy(up => up.UserId)
            .Select(up => new
            {
                Key = up.Key,
                Value = up.ToList()
            })
            .ToListAsync());
        // Skip(1) drops the first row of each group from the removal set, leaving exactly one row
        // per user.
        var userProperties = userPropertyGroups.SelectMany(r => r.Value.Skip(1));
        if (userProperties.Any())
        {
            DbContext.UserProperties.RemoveRange(userProperties);
        }
    }

    /// <summary>
    /// With no allowed list, this falls back to keeping the first row per user.
    /// </summary>
    private async Task ClearAllPropertyValuesExceptTheFirstValidValueAsync(string propId, IEnumerable<string> availableValues)
    {
        if (availableValues.IsNullOrEmpty())
        {
            await ClearAllPropertyValuesExceptTheFirstOneAsync(propId);
        }
        else
        {
            // Rows with values outside the list are removed outright. Of the remaining allowed
            // rows, one is kept per user. For example, allowed {A,B} with user rows A, C and B
            // removes C and then one of A or B.
            var invalidUserProperties = await DbContext.UserProperties.Where(up => up.PropertyId == propId && !availableValues.Contains(up.PropertyValue)).ToListAsync();
            var userPropertyGroups = (await DbContext.UserProperties.Where(up => up.PropertyId == propId && availableValues.Contains(up.PropertyValue))
                .GroupBy(up => up.UserId)
                .Select(up => new
                {
                    Key = up.Key,
                    Value = up.ToList()
                })
                .ToListAsync());
            var userProperties = userPropertyGroups.SelectMany(r => r.Value.Skip(1));
            if (invalidUserProperties.Any() || userProperties.Any())
            {
                DbContext.UserProperties.RemoveRange(invalidUserProperties.Concat(userProperties));
            }
        }
    }

    /// <summary>
    /// A full replacement. ShowInList, Multivalued and AllowUserEdit are read with .Value, so they
    /// must be set. ShowInProfile is optional, and a blank Name keeps the stored name.
    /// </summary>
    public async Task UpdateAsync(CustomizePropertyBizModel model)
    {
        var prevProperty = DbContext.CustomizeProperties.Include(cp => cp.AvailableValues)
            .FirstOrDefault(cp => cp.Id == model.Id);
        if (prevProperty == null)
        {
            // Throws when no property with the given Id exists.
            throw new InvalidOperationException($"Customize property with id '{model.Id}' does not exist.");
        }
        if (!string.IsNullOrWhiteSpace(model.Name))
        {
            var upperModelName = model.Name.ToUpper();
            // A rename that only changes case, such as "Dept" to "DEPT", skips the clash check.
            // Any other new name is rejected if another property already has it, ignoring case.
            if (prevProperty.Name.ToUpper() != upperModelName)
            {
                if (DbContext.CustomizeProperties.Any(cp => cp.Name != null && cp.Name.ToUpper() == upperModelName))
                {
                    throw new InvalidOperationException($"Customize property '{model.Name}' already exists.");
                }
            }
            prevProperty.Name = model.Name;
        }
        var prevMultivalued = prevProperty.Multivalued;
        // Blank strings and duplicates are dropped. A null or empty list means every allowed value
        // is removed.
        var availableValues = model.AvailableValues.IsNullOrEmpty() ? Enumerable.Empty<string>() : model.AvailableValues
            .Where(av => !string.IsNullOrWhiteSpace(av)).Distinct();
        // Despite its name, this holds the requested values as models, built only for the
        // comparison below.
        var prevAvailableValues = availableValues.Select(av => new CustomizePropertyAvailableValueModel(model.Id, av)).ToList();
        var needUpdateAvailableValues = NeedUpdateCustomPropertyAvailableValues(prevProperty.AvailableValues, prevAvailableValues);
        prevProperty.ShowInList = model.ShowInList.Value;
        prevProperty.Multivalued = model.Multivalued.Value;
        prevProperty.AllowUserEdit = model.AllowUserEdit.Value;
        if (model.ShowInProfile.HasValue)
        {
            prevProperty.ShowInProfile = model.ShowInProfile.Value;
        }
        // Value rows are synced before user values are cleaned. If the values changed and
        // Multivalued goes from true to false, invalid values are removed and one valid value is
        // kept per user. If the values changed otherwise, only invalid values are removed. If the
        // values are unchanged but Multivalued is switched off, the first row per user is kept.
        if (needUpdateAvailableValues)
        {
            await UpdateAvailableValuesAsync(model.Id, availableValues);
            if (prevMultivalued && model.Multivalued.HasValue && !model.Multivalued.Value)
            {
                await ClearAllPropertyValuesExceptTheFirstValidValueAsync(model.Id, availableValues);
            }
            else
            {
                await ClearAllInvalidPropertyValuesAsync(model.Id, availableValues);
            }
        }
        else if (prevMultivalued && model.Multivalued.HasValue && !model.Multivalued.Value)
        {
            await ClearAllPropertyValuesExceptTheFirstOneAsync(model.Id);
        }
        DbContext.CustomizeProperties.Update(prevProperty);
        // One save commits the property, its value rows and the removed user rows together.
        await DbContext.SaveChangesAsync();
    }

    /// <summary>
    /// A partial update: any null field keeps the stored setting. The name and clash rules are the
    /// same as in UpdateAsync.
    /// </summary>
    public async Task PatchUpdateAsync(CustomizePropertyBizModel model)
    {
        var prevProperty = DbContext.CustomizeProperties.Include(cp => cp.AvailableValues)
            .FirstOrDefault(cp => cp.Id == model.Id);
        if (prevProperty == null)
        {
            throw new InvalidOperationException($"Customize property with id '{model.Id}' does not exist.");
        }
        if (!string.IsNullOrWhiteSpace(model.Name))
        {
            var upperModelName = model.Name.ToUpper();
            if (prevProperty.Name.ToUpper() != upperModelName)
            {
                if (DbContext.CustomizeProperties.Any(cp => cp.Name != null && cp.Name.ToUpper() == upperModelName))
                {
                    throw new InvalidOperationException($"Customize property '{model.Name}' already exists.");
                }
            }
            prevProperty.Name = model.Name;
        }
        var prevMultivalued = prevProperty.Multivalued;
        // A null list keeps the stored allowed values, an empty list clears them, and any other
        // list is filtered for blanks and duplicates.
        var availableValues = model.AvailableValues == null
            ? prevProperty.ToBizModel().AvailableValues
            : model.AvailableValues.Any() ? model.AvailableValues.Where(av => !string.IsNullOrWhiteSpace(av))
                .Distinct() : Enumerable.Empty<string>();
        var prevAvailableValues = availableValues.Select(av => new CustomizePropertyAvailableValueModel(model.Id, av)).ToList();
        var needUpdateAvailableValues = NeedUpdateCustomPropertyAvailableValues(prevProperty.AvailableValues, prevAvailableValues);
        if (needUpdateAvailableValues)
        {
            await UpdateAvailableValuesAsync(model.Id, availableValues);
            if (prevMultivalued && model.Multivalued.HasValue && !model.Multivalued.Value)
            {
                await ClearAllPropertyValuesExceptTheFirstValidValueAsync(model.Id, availableValues);
            }
            else
            {
                await ClearAllInvalidPropertyValuesAsync(model.Id, availableValues);
            }
        }
        else if (prevMultivalued && model.Multivalued.HasValue && !model.Multivalued.Value)
        {
            await ClearAllPropertyValuesExceptTheFirstOneAsync(model.Id);
        }
        if (model.ShowInList.HasValue)
        {
            prevProperty.ShowInList = model.ShowInList.Value;
        }
        if (model.Multivalued.HasValue)
        {
            prevProperty.Multivalued = model.Multivalued.Value;
        }
        if (model.AllowUserEdit.HasValue)
        {
            prevProperty.AllowUserEdit = model.AllowUserEdit.Value;
        }
        if (model.ShowInProfile.HasValue)
        {
            prevProperty.ShowInProfile = model.ShowInProfile.Value;
        }
        DbContext.CustomizeProperties.Update(prevProperty);
        await DbContext.SaveChangesAsync();
    }

    /// <summary>
    /// Returns an empty result for null or all-blank names. Matching ignores case. The query is not
    /// materialized and has no Include, so AvailableValues is not loaded.
    /// </summary>
    public Task<IEnumerable<CustomizePropertyModel>> FindByNamesAsync(IEnumerable<string> names)
    {
        return Task.Run(() =>
        {
            var upperNames = names?.Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n.ToUpper()).Distinct();
            if (upperNames.IsNullOrEmpty())
            {
                return Enumerable.Empty<CustomizePropertyModel>();
            }
            return DbContext.CustomizeProperties.Where(cp => cp.Name != null && upperNames.Contains(cp.Name.ToUpper()));
        });
    }
}
