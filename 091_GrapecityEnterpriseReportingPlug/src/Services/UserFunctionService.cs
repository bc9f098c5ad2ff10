/*
 * Adds, lists, updates and removes user function records in the storage layer. Each method opens
 * its own storage session as Users.LocalAdmin and disposes it on return. Changes are written only
 * when ApplyChanges is called on that session. Data is moved between the UserFunction model and
 * the stored UserFunctionEntity through SetData and GetData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grapecity.Enterprise.Reporting.Plugin.Collections;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Reporting.Plugin.Services
{
    public class UserFunctionService : IUserFunctionService
    {
        private readonly ILogger<UserFunctionService> _logger;
        private readonly IStorageSessionFactory _sessionFactory;
        
        public UserFunctionService(  
            ILogger<UserFunctionService> logger,
            IStorageSessionFactory sessionFactory)
        {
            _logger = logger;
            _sessionFactory = sessionFactory;
        }
        
        public string Add(UserFunction userFunction)
        {
            using (IStorageSession session = _sessionFactory.OpenSession(Users.LocalAdmin))
            {
                UserFunctionEntity updatedEntity = new UserFunctionEntity();
                
                updatedEntity.SetData(userFunction);
                Envelope<UserFunctionEntity> envelope =
                    session.Add(updatedEntity, null, null);

                session.ApplyChanges();
                // The returned id is the one the storage layer assigned to the new envelope.
                return envelope.Id;
            }
        }

        public IEnumerable<UserFunction> Get()
        {
            using (IStorageSession session = _sessionFactory.OpenSession(Users.LocalAdmin))
            {
                // ToArray forces the query to run while the session is still open. A lazy sequence
                // would be enumerated only after the using block had disposed the session.
                return session
                    .Query<UserFunctionEntity>()
                    .Select(env => env.Value.GetData(env.Id))
                    .ToArray();
            }
        }

        /// <summary>
        /// Any failure is logged and reported as false rather than thrown.
        /// </summary>
        public bool Remove(string id)
        {
            try
            {
                using (IStorageSession session = _sessionFactory.OpenSession(Users.LocalAdmin))
                {
                    session.Delete<UserFunctionEntity>(id);
                    session.ApplyChanges();
                }
                return true;
            }
            catch (Exception e)
            {
                _logger.LogError("Failed to remove ExportSettingTemplate: {0}", e);
                return false;
            }
        }

        public UserFunction Update(UserFunction userFunction)
        {
            using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
            {
                // The record is looked up by the id carried on the incoming model. When no stored
                // record has that id, nothing is written and null is returned.
                var entity = session.Query<UserFunctionEntity>().FirstOrDefault(st => st.Id == userFunction.Id);
                if (entity == null)
                {
                    return null;
                }

                entity.Value.SetData(userFunction);

                session.Update<UserFunctionEntity>(entity, null, null);
                session.ApplyChanges();
                // The caller's own object is returned as given; the stored record is not read
                // back.
                return userFunction;
            }
        }
    }
}
