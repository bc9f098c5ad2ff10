/*
 * Handles a user-deletion event whose payload is a JSON object with an Id. One storage session,
 * opened as the local admin, removes that user's personal and favorite tags, their document tags
 * and their user info record. The changes are applied once at the end. Any exception is logged and
 * not rethrown, both here and in the deletion step.
 */
using System;
using System.Linq;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace Grapecity.Enterprise.Server.Services
{
  internal class UserEventProcess : IUserEventProcess
  {
    private class UserModel
    {
      public string Id { get; set; }
    }

    private readonly ILogger _logger;
    private readonly IStorageSessionFactory _sessionFactory;

    public UserEventProcess([FromServices] ILogger<TenantEventProcess> logger,
      [FromServices] IStorageSessionFactory sessionFactory)
    {
      _logger = logger;
      _sessionFactory = sessionFactory;
    }

    public void OnUserDeleted(object arg)
    {
      try
      {
        // A payload that is not a JObject fails the cast, and the catch below logs it.
        var userMode = ((JObject)arg).ToObject<UserModel>();
        if (userMode != null)
        {
          DeleteUserData(userMode.Id);
        }
      }
      catch (Exception e)
      {
        _logger.LogError(e, "Error occurs when processing the user deletion event.");
      }
    }

    /// <summary>
    /// Deletes leaf tags before their parents. Each pass removes every tag that no remaining tag in
    /// the list names as its parent. Example: if A is the parent of B, pass one deletes only B,
    /// because B still counts as A's child within that pass. Pass two then deletes A.
    /// </summary>
    void DeleteUserTags(IStorageSession session, string userId)
    {
      var tagList = session.Query<Tag>().Where(t =>
        (t.Value.IsPersonal || t.Value.IsFavorites) && t.CreatedBy == userId).Select( t=>
        new { ParentId=t.Value.ParentId, Id=t.Id }).ToList();
      if (tagList == null || !tagList.Any())
      {
        return;
      }
      var lstDeleted = new System.Collections.Generic.List<string>();
      while (true)
      {
        // Drops the tags deleted in earlier passes, so their parents become leaves. When the list
        // is empty, the loop ends.
        tagList = tagList.Where(t => !lstDeleted.Contains(t.Id)).ToList();
        if (!tagList.Any())
        {
          break;
        }

        foreach(var tag in tagList)
        {
          // Children are looked for only among this user's personal and favorite tags, not among
          // all tags.
          if(!tagList.Any(t => t.ParentId == tag.Id))
          {
            session.Delete<Tag>(tag.Id);
            lstDeleted.Add(tag.Id);
          }
        }
      }
    }

    void DeleteDocumentTags(IStorageSession session, string userId)
    {
      var delList = session.Query<DocumentTag>().Where(dt => dt.CreatedBy == userId).Select(t=>t.Id).ToList();
      foreach(var del in delList)
      {
        session.Delete<DocumentTag>(del);
      }
    }

    void DeleteUserInfo(IStorageSession session, string userId)
    {
      var userInfo = session.Query<UserInfo>().FirstOrDefault(u => u.Value.UserKey == userId);
      if (userInfo != null)
      {
        session.Delete(userInfo);
      }
    }

    private void DeleteUserData(string userId)
    {
      try
      {
        // The session is disposed even when a helper throws.
        using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
        {
          DeleteUserTags(session, userId);
          DeleteDocumentTags(session, userId);
          DeleteUserInfo(session, userId);
          // Deletions queued by the three helpers are applied here, after all of them have run.
          session.ApplyChanges();
        }
      }
      catch (Exception e)
      {
        // A failure is logged at information level and swallowed.
        _logger.LogInformation(e, $"Delete the data of user '{userId}' failed.");
      }
    }
  }
}
