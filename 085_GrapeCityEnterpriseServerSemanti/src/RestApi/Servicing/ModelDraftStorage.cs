/*
 * Keeps each user's unsaved edits to a semantic model in memory, keyed by model id and user name,
 * and writes them to storage as drafts on a timer. GetSemanticModel fills the cache from one of
 * three sources, in this order: Redis (when several servers are enabled), the user's stored draft,
 * or the published document. Each timer tick first evicts entries saved longer ago than the clear
 * interval, then saves each entry whose LastSaveDate is null. BeginSave and EndSave bracket each
 * save so that two saves of the same key do not run together.
 */
using GrapeCity.Enterprise.Server.Semantic.Core.Extensions;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Exceptions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.Enterprise.Server.Semantic.Extensibility.Documents;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Storage;
using System.Timers;
using GrapeCity.DataModel.SemanticModeling;
using System.Security.Permissions;
using NewLife.Caching;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing
{
	/// <summary>
	/// Instances own a running timer, so Dispose must be called to stop the autosaves.
	/// </summary>
	[MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ModelDraftStorage.cs")]
	public sealed class ModelDraftStorage : IModelDraftStorage, IDisposable
	{
		/// <summary>
		/// Opens the sessions that autosave uses, since a timer tick has no request session.
		/// </summary>
		private readonly IStorageSessionFactory _sessionFactory;
		private readonly System.Timers.Timer _hashWorkerTimer;
		/// <summary>
		/// How long a saved entry may sit untouched before ClearHash evicts it from memory.
		/// </summary>
		private readonly TimeSpan _clearHashInterval;
		/// <summary>
		/// Comes from the EnableMultipleServers setting. Any value that TryParse does not read as
		/// true, including a missing key or "yes", leaves it false and _redis null.
		/// </summary>
		private readonly bool _multipleServers;
		private readonly RedisHelper _redis;
		// <summary>
		// 缓存最新未保存的模型数据
		// </summary>
		private readonly ConcurrentDictionary<ModelDraftKey, ModelHashValue> _semanticModels =
			new ConcurrentDictionary<ModelDraftKey, ModelHashValue>();
		// <summary>
		// 正在保存的
		// </summary>
		private readonly HashSet<ModelDraftKey> _savingModels =
			new HashSet<ModelDraftKey>();
		public ModelDraftStorage(IStorageSessionFactory sessionFactory, Microsoft.Extensions.Configuration.IConfiguration configuration, TimeSpan autoSaveInterval, TimeSpan clearHashInterval)
		{
			if (sessionFactory == null)
				throw new ArgumentNullException("store");
			_sessionFactory = sessionFactory;
			_clearHashInterval = clearHashInterval;
			_multipleServers = Boolean.TryParse(configuration["EnableMultipleServers"], out var enable) && enable;
			if (_multipleServers)
			{
				_redis = new RedisHelper(configuration);
			}
			// Unsaved drafts are written, and idle ones dropped, on every tick.
			_hashWorkerTimer = new System.Timers.Timer(autoSaveInterval.TotalMilliseconds);
			_hashWorkerTimer.Elapsed += OnHashWorkerTimerElapsed;
			_hashWorkerTimer.Enabled = true;
		}
		public SemanticModel GetSemanticModel(string modelId, IStorageSession session)
		{
			// Missing update rights are reported as not found, the same as a missing model.
			if (!session.HasPermissions<Document>(modelId, Operations.Update))
			{
				throw new GrapeCity.Enterprise.Server.Semantic.Storage.EntityNotFoundException("SemanticModelError_EntityNotFound", modelId);
			}
			var key = CreateKey(modelId, session);
			ModelHashValue hashValue;
			if (!_multipleServers)
			{
				if (_semanticModels.TryGetValue(key, out hashValue))
				{
					//存在，则清除存入时间
					hashValue.LastSaveDate = null;
					return hashValue.Model;
				}
			}
			else
			{
				// With several servers, Redis holds the shared copy, so it is checked before the
				// local cache and replaces it.
				var _model = _redis.Get(key);
				if (_model is not null)
				{
					// The Redis copy overwrites any local entry with a null LastSaveDate, so this
					// server's next tick saves it.
					hashValue = new ModelHashValue { Model = _model };
					_semanticModels.AddOrUpdate(key, hashValue, (draftKey, value) => hashValue);
					return hashValue.Model;
				}

			}
			// On a cache miss, the user's own stored draft is preferred; the published document is
			// loaded only when no draft exists.
			var modelDraft = GetModelDraft(modelId, session);
			SemanticModel model;
			if (modelDraft != null)
			{
				model = Load(modelDraft, session);
			}
			else
			{
				var doc = GetModel(modelId, session);
				model = Load(doc, session);
			}
			hashValue = new ModelHashValue { Model = model, LastSaveDate = null };
			// The update delegate also returns the new entry, so the stored value is always the
			// freshly loaded model.
			hashValue = _semanticModels.AddOrUpdate(key, hashValue, (draftKey, value) => hashValue);
			if (_multipleServers) _redis.Set(key, hashValue.Model);
			return model;
		}

		public Envelope<ModelDraft> GetModelDraft(string modelId, IStorageSession session)
		{
			string currentUser = session.CurrentUser.Key;
			// User names are compared after ToUpper, so the match ignores case, the same way
			// ModelDraftKey compares users.
			var envelope = session.Query<ModelDraft>().Where(m => m.Value.ModelId == modelId && m.Value.User.ToUpper() == currentUser.ToUpper()).FirstOrDefault();
			return envelope;
		}

		public Envelope<Document> GetModel(string modelId, IStorageSession session)
		{
			var envelope = session.Query<Document>().Where(d => d.Id == modelId).FirstOrDefault();
			// Throws the same not-found error whether the document is absent or the session cannot
			// update it.
			if (envelope == null || !session.HasPermissions<Document>(envelope, Operations.Update))
				throw new GrapeCity.Enterprise.Server.Semantic.Storage.EntityNotFoundException("SemanticModelError_EntityNotFound", modelId);
			return envelope;
		}

		public void RemoveModelDraft(string modelId, IStorageSession session)
		{
			var hashKey = CreateKey(modelId, session);
			// Removes only this user's cached copy; the stored draft document stays.
			_semanticModels.TryRemove(hashKey, out ModelHashValue value);
			if (_multipleServers) _redis.Remove(hashKey);
		}

		public void RemoveModelDrafts(string modelId)
		{
			var dels = _semanticModels.Keys.Where(key => key.ModelId == modelId);
			foreach (var key in dels)
			{
				_semanticModels.TryRemove(key, out var value);
			}
			if (_multipleServers) _redis.Remove(dels.ToList());
		}

		/// <summary>
		/// Stops further ticks; entries still pending at that point are not written.
		/// </summary>
		public void Dispose()
		{
			_hashWorkerTimer.Dispose();
		}

		#region Auto Save
		/// <summary>
		/// T selects whether the attachment is read from the draft store or the document store
		/// before it is parsed into a model.
		/// </summary>
		private static SemanticModel Load<T>(Envelope<T> doc, IStorageSession session)
		{
			if (doc == null)
				throw new ArgumentNullException("doc");
			var stream = session.GetAttachmentContent<T>(doc.Id);
			if (stream == null)
				throw new EntityNotFoundException("Model", doc.Id);

			SemanticModel model;
			using (stream)
			{
				var def = new SemanticModelDefinition();
				def.Load(stream);
				model = def.Model;
			}
			// UpdateConnections returns the model unchanged.
			return UpdateConnections(model, session);
		}

		private static SemanticModel UpdateConnections(SemanticModel model, IStorageSession session)
		{
			return model;
		}

		private void OnHashWorkerTimerElapsed(object sender, ElapsedEventArgs e)
		{
			// Disabling the timer while the work runs keeps ticks from overlapping when a save
			// takes longer than the interval, and finally turns it back on even after an error.
			_hashWorkerTimer.Enabled = false;
			try
			{
				// Eviction runs before saving, and pending entries (null LastSaveDate) measure a
				// zero age, so they are never evicted.
				ClearHash();
				AutoSave();
			}
			catch (Exception exception)
			{
				DiagContext.RestApi.TraceError("Failed to auto save model draft by timer: {0}", exception);
			}
			finally
			{
				_hashWorkerTimer.Enabled = true;
			}
		}

		private void ClearHash()
		{
			// Example: with a 10-minute interval, an entry saved at 9:00 and not read since is
			// dropped on the first tick after 9:10.
			var keys = _semanticModels
		.Where(p => DateTime.Now - (p.Value.LastSaveDate ?? DateTime.Now) > _clearHashInterval)
		.Select(p => p.Key).ToArray();
			foreach (var key in keys)
			{
				_semanticModels.TryRemove(key, out var _);
			}
		}

		private void AutoSave()
		{
			// Only pending entries are written. Once saved they carry a date and are skipped until
			// GetSemanticModel clears it.
			foreach (var modelHash in _semanticModels.Where(modelHash => !modelHash.Value.LastSaveDate.HasValue))
			{
				// Each save uses a session for the draft's owner with the Administrator role,
				// because the timer has no request user.
				using (var session = _sessionFactory.OpenSession(new TempDbUser(modelHash.Key.UserName, "", null, new[] { "Administrator" })))
				{
					// Keys already being saved are skipped on this tick rather than waited for.
					if (!_savingModels.Contains(modelHash.Key))
					{
						SaveDraft(session, modelHash.Key);
						session.ApplyChanges();
						modelHash.Value.LastSaveDate = DateTime.Now;
					}
				}
			}
		}

		private void SaveDraft(IStorageSession session, ModelDraftKey hashKey)
		{
			try
			{
				// Blocks until no other save holds this key, then claims it. EndSave in finally
				// releases the key even when the save fails.
				BeginSave(hashKey.ModelId, session);
				// The entry may have been removed after AutoSave picked it; in that case nothing
				// is written.
				if (!_semanticModels.TryGetValue(hashKey, out var model)) return;
				var data = model.Model.Serialize();

				var doc = GetModel(hashKey.ModelId, session);
				var modelDraft = GetModelDraft(hashKey.ModelId, session);
				var dataAttachmentId = String.Empty;
				using (var ms = new MemoryStream(data))
				{
					// The new content is uploaded first so that the draft record can point at its
					// attachment id.
					dataAttachmentId = session.UploadAttachment<ModelDraft>(ms);
				}

				// The first save for this user creates the draft record with the document's title.
				// Later saves delete the old attachment and point the record at the new one.
				if (modelDraft == null)
				{
					var doc1 = new ModelDraft()
					{
						ModelId = hashKey.ModelId,
						Title = doc.Value.Title,
						User = hashKey.UserName,
					};
					session.Add(doc1, dataAttachmentId);
				}
				else
				{
					if (!string.IsNullOrEmpty(modelDraft.AttachmentId))
					{
						session.DeleteAttachmentById<ModelDraft>(modelDraft.AttachmentId);
					}
					session.Update(modelDraft.Id, modelDraft.Value, dataAttachmentId);
				}
			}
			catch (Exception ex)
			{
				DiagContext.RestApi.TraceError("Failed to auto save model draft with id {0}: {1}", hashKey.ModelId, ex);
			}
			finally
			{
				EndSave(hashKey.ModelId, session);
			}
		}

		#endregion
		/// <summary>
		/// The key uses the session's current user, so one model opened by two users gives two
		/// separate entries.
		/// </summary>
		private static ModelDraftKey CreateKey(string modelId, IStorageSession session)
		{
			var userName = session.CurrentUser.Key;
			return new ModelDraftKey(modelId, userName);
		}
		private struct ModelDraftKey
		{
			public readonly string ModelId;

			public readonly string UserName;

			public ModelDraftKey(string modelId, string userName)
			{
				ModelId = modelId;
				UserName = userName;
			}

			public override bool Equals(object obj)
			{
				if (!(obj is ModelDraftKey))
					return false;

				var key = (ModelDraftKey)obj;
				// Model ids compare with case, user names without it. So ("m1","Alice") equals
				// ("m1","ALICE") but not ("M1","alice").
				return ModelId == key.ModelId && UserName.Equals(key.UserName, StringComparison.OrdinalIgnoreCase);
			}

			public override int GetHashCode()
			{
				// The user name is hashed with the same case-insensitive comparer that Equals
				// uses, so equal keys always hash alike.
				return ModelId.GetHashCode() ^ StringComparer.OrdinalIgnoreCase.GetHashCode(UserName);
			}
		}

		private sealed class ModelHashValue
		{
			public SemanticModel Model { get; set; }

			/// <summary>
			/// Set by SetModelChanged; RemoveAllUnChangedMemoryModel keeps only the entries where
			/// it is true.
			/// </summary>
			public bool Changed { get; set; }

			/// <summary>
			/// Null means the edits are not yet written. A value is the time of the last autosave
			/// and starts the eviction clock.
			/// </summary>
			public DateTime? LastSaveDate { get; set; }
		}

		#region 以下是MD5校验的代码，不需要

		/// <summary>
		/// 读取已保存文件计算MD5
		/// </summary>
		private static string GetMd5Hash(Stream data)
		{
			// Create a new Stringbuilder to collect the bytes 
			// and create a string.
			var sBuilder = new StringBuilder();

			// Loop through each byte of the hashed data  
			// and format each one as a hexadecimal string. 
			foreach (var t in HashCalculator.ComputeMD5(data))
			{
				// Each byte becomes two lowercase hex digits (10 gives "0a"), so a 16-byte MD5
				// yields 32 characters.
				sBuilder.Append(t.ToString("x2"));
			}

			// Return the hexadecimal string. 
			return sBuilder.ToString();
		}

		#endregion


		#region 用来处理连续写入
		/// <summary>
		/// Spins in 50 ms steps until the key is free; the check and the add take the lock
		/// together, so only one caller passes the check.
		/// </summary>
		public void BeginSave(string modelId, IStorageSession session)
		{
			while (true)
			{
				bool hasModel = false;
				lock (_savingModels)
				{
					hasModel = _savingModels.Contains(CreateKey(modelId, session));
					//记录正在保存的model
					if (!hasModel)
						_savingModels.Add(CreateKey(modelId, session));
				}
				if (hasModel)
					Thread.Sleep(50);
				else
					break;
			}
		}

		/// <summary>
		/// Releases the key claimed by BeginSave; a key that is not held is ignored.
		/// </summary>
		public void EndSave(string modelId, IStorageSession session)
		{
			lock (_savingModels)
			{
				var key = CreateKey(modelId, session);
				if (_savingModels.Contains(key))
				{
					_savingModels.Remove(key);
				}
			}
		}
		#endregion

		//被修改的语义模型
		public void SetModelChanged(string modelId, IStorageSession session)
		{
			var key = CreateKey(modelId, session);
			if (_semanticModels.TryGetValue(key, out ModelHashValue value))
			{
				value.Changed = true;
				// With several servers, the Redis copy is rewritten with its registry flag set to
				// true, so RemoveByModelId keeps it.
				if (_multipleServers) _redis.Set(key, value.Model, true);
			}
		}

		//删除未更改的Model
		public void RemoveAllUnChangedMemoryModel(string modelId, IStorageSession session)
		{
			// On one server, every user's unchanged entry for the model is dropped. With several
			// servers, only the Redis entries flagged unchanged are removed and the local cache is
			// left as it is.
			if (!_multipleServers)
				_semanticModels.Keys.Where(key => key.ModelId == modelId && !_semanticModels[key].Changed).
					ForEach(key => _semanticModels.TryRemove(key, out var _));
			else
				_redis.RemoveByModelId(modelId);
		}
		/// <summary>
		/// Stores serialized models in Redis under "SemanticModelDraft:{modelId}:{userName}". Each
		/// such key and its changed flag are also listed in one Redis dictionary, so entries can be
		/// found by model id.
		/// </summary>
		class RedisHelper
		{
			private readonly Redis _redis;
			private const string PREFIX = "SemanticModelDraft";
			private const string KEYS = "SemanticModelDraft:Keys";
			public static readonly string DistributedMemoryCache_ConfigString = "Cache:DistributedMemoryCache:ConfigString";
			public RedisHelper(Microsoft.Extensions.Configuration.IConfiguration config)
			{
				var configString = config[DistributedMemoryCache_ConfigString];
				if (string.IsNullOrEmpty(configString))
				{
					// With several servers enabled, a missing cache connection string stops
					// ModelDraftStorage from being built.
					throw new Exception("Invalid redis config string configuration.");
				}
				_redis = new FullRedis();
				_redis.Init(configString);
				// Allows messages of up to 100 MB (104,857,600 bytes), because whole serialized
				// models are stored as single values.
				_redis.MaxMessageSize = 1024 * 1024 * 100;
			}
			private static string Key(ModelDraftKey key) => $"{PREFIX}:{key.ModelId}:{key.UserName}";
			public System.Collections.Generic.IDictionary<string, bool> GetKeys() => _redis.GetDictionary<bool>(KEYS);
			/// <summary>
			/// Adds the key or overwrites its flag. Set passes false by default, so a plain Set
			/// marks the entry unchanged again.
			/// </summary>
			private void SetKey(string key, bool changed = false)
			{
				var keys = GetKeys();
				if (keys.ContainsKey(key))
					keys[key] = changed;
				else
					keys.Add(key, changed);
			}
			private void RemoveKey(string key)
			{
				var keys = GetKeys();
				if (keys.ContainsKey(key))
					keys.Remove(key);
			}
			private void RemoveKeys(string[] keys)
			{
				var dicKeys = GetKeys();
				keys.ForEach(key =>
				{
					if (dicKeys.ContainsKey(key))
						dicKeys.Remove(key);
				});
			}
			public void Set(ModelDraftKey key, SemanticModel value, bool changed = false)
			{
				var cacheKey = Key(key);
				SetKey(cacheKey, changed);
				_redis.Set(cacheKey, value.Serialize());
			}
			public SemanticModel Get(ModelDraftKey key)
			{
				var cacheKey = Key(key);
				// A missing key or a null value returns null, which GetSemanticModel treats as a
				// Redis miss.
				if (_redis.TryGetValue(cacheKey, out byte[] value) && value != null)
				{
					using (var ms = new MemoryStream(value))
					{
						var def = new SemanticModelDefinition();
						def.Load(ms);
						return def.Model;
					}
				}
				return null;
			}
			public bool Remove(ModelDraftKey key)
			{
				var cacheKey = Key(key);
				RemoveKey(cacheKey);
				// True only when Redis reports exactly one key deleted.
				return _redis.Remove(new[] { cacheKey }) == 1;
			}
			public int Remove(List<ModelDraftKey> keys)
			{
				if (keys == null || !(keys.Count > 0))
					return 0;
				var _keys = keys.Select(k => Key(k)).ToArray();
				RemoveKeys(_keys);
				return _redis.Remove(_keys);
			}
			public int Remove(List<string> keys)
			{
				if (keys == null || !(keys.Count > 0))
					return 0;
				var _keys = keys.ToArray();
				RemoveKeys(_keys);
				return _redis.Remove(_keys);
			}
			public List<string> RemoveByModelId(string modelId, bool isChanged = false)
			{
				var dicKeys = GetKeys();
				// IndexOf == 0 tests for the prefix, and the trailing colon keeps model "m1" from
				// matching "m10". Only keys whose flag equals isChanged are removed; by default
				// these are the unchanged ones.
				var removeKeys = dicKeys.Where(m => m.Key.IndexOf($"{PREFIX}:{modelId}:") == 0 && m.Value == isChanged)
					.Select(m => m.Key)
					.ToList();
				Remove(removeKeys);
				return removeKeys;
			}
		}
	}
}
