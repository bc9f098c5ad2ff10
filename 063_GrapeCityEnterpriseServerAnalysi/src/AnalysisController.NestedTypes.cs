/*
 * Holds the private helpers the analysis controller uses to describe file schemas, infer column
 * types, check a model against live database schemas and shape preview JSON.
 * DatabaseSchemaModelSchemaComparer.Validate drives the schema check. It asks
 * DatasourceInfoResolver for each data source's provider, connection string and naming helpers,
 * and reads each source's column list once through the bridge. It then matches database-bound
 * entities to tables and their attributes to columns by comparing fully qualified names with the
 * stored bindings. Mismatches come back as InvalidModelObj entries, and JsonHelper bundles
 * converters that write DBNull as null, round doubles to nine places, round dates to the whole
 * second and print hardware addresses as hex.
 */
using GrapeCity.Enterprise.Analysis.Modeling;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Builder;
using GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities;
using GrapeCity.Enterprise.Server.AnalysisModel;
using GrapeCity.Enterprise.Server.AnalysisModel.DataSourceModels;
using GrapeCity.Enterprise.Server.AnalysisModel.Extensions;
using GrapeCity.Enterprise.Server.AnalysisModel.Helper;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NewLife.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.Loader;
using System.Security.Claims;
using System.Text;
using System.Text.Unicode;
using System.Threading.Tasks;
using ModelType = GrapeCity.Enterprise.Analysis.Modeling.Abstractions.ModelType;

namespace GrapeCity.Enterprise.Server.AnalysisModel
{
	public partial class AnalysisController : NoCacheControllerBase<AnalysisController>
	{
		partial class ColumnInfo
		{
		}

		/// <summary>
		/// Carries provider, version and connection string for an embedded source; the resolver
		/// reads such sources as IEmbeddedDataSource and takes only Provider and ConnectionString
		/// from them.
		/// </summary>
		private class EmbeddedDataSource : IEmbeddedDataSource, ITypedDataSource
		{
			public string Provider { get; set; }
			public string DatabaseVersion { get; set; }
			public string ConnectionString { get; set; }
		}

		/// <summary>
		/// The constructor starts Tables as an empty list, so code adding tables needs no null
		/// check.
		/// </summary>
		private class FileSchemaDefinition
		{
			public FileSchemaDefinition() => Tables = new List<FileTableSchemaDefinition>();
			public List<FileTableSchemaDefinition> Tables;
		}

		/// <summary>
		/// Both lists start empty on construction; TableName stays null until it is set.
		/// </summary>
		private class FileTableSchemaDefinition
		{
			public FileTableSchemaDefinition()
			{
				Columns = new List<FileColumnSchemaDefinition>();
				Rows = new List<FileRowDataDefinition>();
			}
			public string TableName { get; set; }
			public List<FileColumnSchemaDefinition> Columns;
			public List<FileRowDataDefinition> Rows;
		}

		/// <summary>
		/// Data starts as an empty list of untyped cell values.
		/// </summary>
		private class FileRowDataDefinition
		{
			public FileRowDataDefinition() => Data = new List<object>();
			public List<object> Data;
		}

		private class FileColumnSchemaDefinition
		{
			public string DataType { get; set; }
			public string ColumnName { get; set; }
		}

		private class TypeInfer
		{
			/// <summary>
			/// Each Is* helper only reports whether the current-culture TryParse succeeds; the
			/// parsed value is discarded.
			/// </summary>
			private static bool IsInt16(string input)
			{
				short sVal;
				if (short.TryParse(input, out sVal))
				{
					return true;
				}
				else
				{
					return false;
				}

			}

			private static bool IsDouble(string input)
			{
				double sVal;
				if (double.TryParse(input, out sVal))
				{
					return true;
				}
				else
				{
					return false;
				}

			}
			private static bool IsDateTime(string input)
			{
				DateTime sVal;
				if (DateTime.TryParse(input, out sVal))
				{
					return true;
				}
				else
				{
					return false;
				}

			}

			/// <summary>
			/// Returns the CLR type a text value fits for the given logical type, or null when it
			/// fits none. Number tries Int16 first, then double: "123" gives Int16, "40000" is past
			/// Int16's 32767 limit and gives double, and "abc" gives null. Text always gives
			/// string, whatever the input. Date and DateTime give DateTime only when the value
			/// parses. A null input gives Int16 for Number and DateTime for the date types, without
			/// parsing. Any other logical type gives null.
			/// </summary>
			public static Type Infer(string input, ViewModelAttributeLogicalDataType targetType)
			{
				switch (targetType)
				{
					case ViewModelAttributeLogicalDataType.Number:
						if (input == null)
							return typeof(Int16); // Entity 配置默认值
						if (IsInt16(input))
							return typeof(Int16);
						else if (IsDouble(input))
							return typeof(double);
						else
							break;
					case ViewModelAttributeLogicalDataType.Text:
						return typeof(string);
					case ViewModelAttributeLogicalDataType.Date:
					case ViewModelAttributeLogicalDataType.DateTime:
						if (input == null)
							return typeof(DateTime);

						if (IsDateTime(input))
							return typeof(DateTime);
						else
							break;
					default:
						return null;
				}
				// Reached only through the breaks above, when a Number or date value does not
				// parse.
				return null;
			}
		}

		/// <summary>
		/// One table or view from a column listing; for providers in PROVIDER_WITH_NO_SCHEMA the
		/// owner name is stored in DatabaseName and SchemaName is null, and for other providers the
		/// reverse.
		/// </summary>
		private class DatabaseTableViewSchema
		{
			public string SchemaName { get; set; }
			public string DatabaseName { get; set; }
			public string TableViewName { get; set; }
			public List<DatabaseColumnSchema> Columns { get; set; }
		}

		/// <summary>
		/// CLRDataType is null when the listing's DataType cell is not a Type; TypeSupplement is
		/// null when the listing has no such column.
		/// </summary>
		private class DatabaseColumnSchema
		{
			public string DatabaseColumnName { get; set; }
			public Type CLRDataType { get; set; }
			public string TypeSupplement { get; set; }
		}

		/// <summary>
		/// Compares a model's database-bound entities and attributes with the tables and columns
		/// its data sources report now. The bridge supplies column listings, while the factory and
		/// storage session are used only to build a fresh DatasourceInfoResolver on each Validate
		/// call.
		/// </summary>
		private class DatabaseSchemaModelSchemaComparer
		{
			private readonly IDataSourceBridgeFactory _datasourceBridgeFactory;
			private readonly IDataSourceBridge _datasourceBridge;
			private readonly IStorageSession _storageSession;
			private readonly ILogger _logger;
			public DatabaseSchemaModelSchemaComparer(IDataSourceBridgeFactory datasourceBridgeFactory, IDataSourceBridge datasourceBridge, IStorageSession storageSession, ILoggerFactory loggerFactory)
			{
				this._datasourceBridgeFactory = datasourceBridgeFactory;
				this._datasourceBridge = datasourceBridge;
				this._storageSession = storageSession;
				this._logger = loggerFactory.CreateLogger<DatabaseSchemaModelSchemaComparer>() ?? Microsoft.Extensions.Logging.Abstractions.NullLogger<DatabaseSchemaModelSchemaComparer>.Instance;
			}

			/// <summary>
			/// Returns one InvalidModelObj per missing table, missing column or type mismatch; an
			/// empty list means every database-bound entity and attribute matched. Every data
			/// source is resolved and its schema fetched before any entity is checked, so a failing
			/// resolution or listing fails the whole call. Entities and attributes with other
			/// binding types are skipped.
			/// </summary>
			public List<InvalidModelObj> Validate(IDataAnalysisModel model)
			{
				List<InvalidModelObj> rtn = new List<InvalidModelObj>();
				DatasourceInfoResolver dsInfoResolver = new DatasourceInfoResolver(this._datasourceBridgeFactory, this._storageSession, model);
				Dictionary<string, (ResolvedDatasourceInfo DSInfo, List<DatabaseTableViewSchema> DBSchema)> info = new Dictionary<string, (ResolvedDatasourceInfo DSInfo, List<DatabaseTableViewSchema> DBSchema)>();
				foreach (var item in model.DataSources)
				{
					// A repeated data source id makes the resolver's map build throw, since it
					// adds ids with Add.
					var dataSourceInfo = dsInfoResolver.Resolve(item.Id);
					info[item.Id] = (dataSourceInfo, GetDatabaseSchema(dataSourceInfo));
				}
				foreach (var entity in model.Model.Entities.Where(e => e.BindingType == EntityBindingType.Database))
				{
					#region 先检查Entity
					// The indexer throws if the entity's owner data source is not among
					// model.DataSources, because info holds only those ids.
					var infoSet = info[entity.OwnerDataSource.Id];
					var dbInfo = infoSet.DSInfo;
					var dbSchemaList = infoSet.DBSchema;
					var util = dbInfo.DatasourceUtil;
					var character = dbInfo.DatasourceCharacter;
					string provider = dbInfo.Provider;
					DatabaseTableViewSchema targetDatabaseTableViewSchema = null;
					// For these providers the listing's owner name is the database name, so the
					// binding is compared with both the utility's and the character's qualified
					// form of database plus table. Either match is accepted, and the first
					// matching table wins.
					if (Constants.PROVIDER_WITH_NO_SCHEMA.Contains(provider))//mysql和oracle的Schema就是DB Name，要注意
					{
						//以下两种情况都可以接受：
						targetDatabaseTableViewSchema = dbSchemaList.Where(dbTable =>
							util.GetFullyQualifiedName(dbTable.DatabaseName, dbTable.TableViewName) == entity.Binding
							|| character.GetFullyQualifiedSchemaAndTableName(dbTable.DatabaseName, dbTable.TableViewName) == entity.Binding
						).FirstOrDefault();
					}
					else
					{
						// Other providers compare only the character's schema-plus-table form; the
						// first table whose form equals entity.Binding is taken.
						targetDatabaseTableViewSchema = dbSchemaList.Where(
							dbTable =>
							{
								//数据源层面没配置DB名（connectionstring种指定数据库）的场景，
								//character会把DB Name理解为Schema，从而对生成的classname是不准确的
								return character.GetFullyQualifiedSchemaAndTableName(dbTable.SchemaName, dbTable.TableViewName) == entity.Binding;
							}).FirstOrDefault();
					}

					// A missing table is reported once for the entity, and its attributes are not
					// checked because there are no columns to match against.
					if (targetDatabaseTableViewSchema == null)
					{
						rtn.Add(new InvalidModelObj()
						{
							EntityName = entity.Name,
							DataSourceName = dbInfo.Title,
							ObjType = ObjType.Entity,
							InvalidType = InvalidType.Lost
						});
						continue;
					}
				#endregion

					#region 再检查Attribute
					{
						foreach (var attr in entity.Attributes.Where(a=>a.BindingType== AttributeBindingType.Database))
						{
							// The column match compares the character's qualified form of the bare
							// column name with attr.Binding; the first equal column is used.
							var targetDbCol = targetDatabaseTableViewSchema.Columns
								.Where(column => character.GetFullyQualifiedName(column.DatabaseColumnName) == attr.Binding
								).FirstOrDefault();

							if (targetDbCol == null)
							{
								rtn.Add(new InvalidModelObj()
								{
									AttributeName = attr.Name,
									EntityName = entity.Name,
									DataSourceName = dbInfo.Title,
									ObjType = ObjType.Attribute,
									InvalidType = InvalidType.Lost
								});
							}
							else if (model.Type != ModelType.Universe) //对于UCM不检查Consitent，因为universe schema和Model schema若不一致，会在Complie时自动生成新的DataSet，由于针对每个Attribute查询，应该不会出错
							{
								// Infers the logical type from the column's current CLR type and
								// supplement, to compare with the stored attribute.
								AttributeLogicalDataType logicalDataType = character.InferLogicalDataType(targetDbCol.CLRDataType, targetDbCol.TypeSupplement);
								// An Unknown inferred type is only logged at debug level and never
								// reported, so such columns never flag their attribute.
								if (AttributeLogicalDataType.Unknown.Equals(logicalDataType))
								{
									_logger.LogDebug("{entityName}.{attributeName} logicalDataType is unknown", entity.Name, attr.Name);
								}
								else
								{
									// Both conditions must hold. An attribute whose stored CLR
									// type name still equals the column's type, or whose DataType
									// still equals the inferred logical type, is accepted. For
									// example, a column whose CLR type changed but whose inferred
									// logical type equals attr.DataType is not flagged.
									if (attr.CLRDataTypeName != targetDbCol.CLRDataType.FullName && //CLR类型与DB一致，例如SqlServer中写死DecimalD1的场景 
										attr.DataType != logicalDataType) //避免DB由Int16改为Int32后，未取反序列化会异常
									{
										rtn.Add(new InvalidModelObj()
										{
											AttributeName = attr.Name,
											EntityName = entity.Name,
											DataSourceName = dbInfo.Title,
											ObjType = ObjType.Attribute,
											InvalidType = InvalidType.Inconsistent
										});
									}
								}
							}
						}
					}
					#endregion 
				}
				return rtn;
			}

			/// <summary>
			/// Turns the bridge's flat column listing into one DatabaseTableViewSchema per distinct
			/// (database, schema, table) key. Each row is one column, read from the DataType,
			/// ColumnName, TableName, TableSchema and optional TypeSupplement cells. Column order
			/// within a group follows row order. For example, with a provider outside
			/// PROVIDER_WITH_NO_SCHEMA, rows for columns A and B with TableSchema dbo and TableName
			/// T give one entry with SchemaName dbo, TableViewName T and two columns.
			/// </summary>
			private List<DatabaseTableViewSchema> GetDatabaseSchema(ResolvedDatasourceInfo dataSourceInfo)
			{
				/*
				mysql和Oracle中的说明：
				只从Document.DatabaseName中取得的时直接Connect的库名（OleDb/Odbc/SqlClient没有指定的话也会有默认值）
				实际使用的库名Mysql是Document.Schema，Schema除了Mysql都没有
				*/
				//只有SQLServer和PostgreSql的Schema不等于DatabaseName，其它都是相等的
				bool isMysqlOrOracle = Constants.PROVIDER_WITH_NO_SCHEMA.Contains(dataSourceInfo.Provider);//mysql和oracle的数据库Schema就是DB Name，要注意
				var colSchemaTB = _datasourceBridge.ListColumns(dataSourceInfo.Provider, dataSourceInfo.ConnectionString);
				// TypeSupplement is optional in the listing; when it is absent, every column gets
				// a null supplement.
				bool hasSubType = colSchemaTB.Columns.Contains("TypeSupplement");
				List<DatabaseTableViewSchema> colSchemas = colSchemaTB.Rows.Cast<DataRow>()
					.Select(dr => new
					{
						CLRDataType = dr["DataType"] as Type,
						ColumnName = dr["ColumnName"]?.ToString(),
						TableOrViewName = dr["TableName"]?.ToString(),
						SchemaName = isMysqlOrOracle ? null : dr["TableSchema"]?.ToString(),
						DatabaseName = isMysqlOrOracle ? dr["TableSchema"]?.ToString() : null,
						TypeSupplement = hasSubType ? dr["TypeSupplement"]?.ToString() : null
					})
					.GroupBy(a => (a.DatabaseName, a.SchemaName, a.TableOrViewName))
					.Select(group =>
						new DatabaseTableViewSchema()
						{
							DatabaseName = group.Key.DatabaseName,
							SchemaName = group.Key.SchemaName,
							TableViewName = group.Key.TableOrViewName,
							Columns = group.Select(
								col =>
								{
									return new DatabaseColumnSchema()
									{
										DatabaseColumnName = col.ColumnName,
										CLRDataType = col.CLRDataType,
										TypeSupplement = col.TypeSupplement
									};
								}).ToList()
						}
					)
					.ToList();
				return colSchemas;
			}
		}

		/// <summary>
		/// The per-data-source facts Validate needs: a display title, connection details and the
		/// provider's naming helpers.
		/// </summary>
		private class ResolvedDatasourceInfo
		{
			public string Title { get; set; }
			public string ConnectionString { get; set; }
			public string Provider { get; set; }
			public IDataSourceUtility DatasourceUtil { get; set; }
			public IDataSourceCharacter DatasourceCharacter { get; set; }
		}

		/// <summary>
		/// Maps each model data source id to its resolved info, building the whole map on first use
		/// and serving later lookups from it.
		/// </summary>
		private class DatasourceInfoResolver
		{
			//注入：
			private readonly IDataSourceBridgeFactory _bridgeFactory;
			private readonly IStorageSession _storageSession;
			private readonly IDataAnalysisModel _model;

			//使用：
			private Dictionary<string, ResolvedDatasourceInfo> _infoDict = null;
			/// <summary>
			/// Guards the one-time build of _infoDict; Resolve checks the field before taking the
			/// lock, so later calls skip locking.
			/// </summary>
			private readonly Object _lock = new object();

			public DatasourceInfoResolver(IDataSourceBridgeFactory bridgeFactory, IStorageSession storageSession, IDataAnalysisModel model)
			{
				this._bridgeFactory = bridgeFactory;
				this._storageSession = storageSession;
				this._model = model;
			}

			/// <summary>
			/// The first call builds the map and blocks on the async build; later calls only look
			/// up. An id that is not among the model's data sources throws KeyNotFoundException.
			/// </summary>
			public ResolvedDatasourceInfo Resolve(string datasourceIdInModel)
			{
				if (_infoDict == null)
				{
					lock (this._lock)
					{
						if (this._infoDict == null)
						{
							this._infoDict = this.InitDictAsync().Result;
						}
					}
				}
				return this._infoDict[datasourceIdInModel];
			}

			/// <summary>
			/// Walks the model's data sources in order. Utilities and characters are cached per
			/// provider name, compared case-insensitively, so sources sharing a provider share the
			/// same instances. Embedded sources get an empty title. Referenced sources take their
			/// provider, connection string and title from the stored data source document and its
			/// attachment. Any other source type throws.
			/// </summary>
			private async Task<Dictionary<string, ResolvedDatasourceInfo>> InitDictAsync()
			{
				var rtn = new Dictionary<string, ResolvedDatasourceInfo>();

				//首先创建工具类，减少反复创建
				Dictionary<string, IDataSourceUtility> utilDict = new Dictionary<string, IDataSourceUtility>(StringComparer.OrdinalIgnoreCase);
				Dictionary<string, IDataSourceCharacter> characterDict = new Dictionary<string, IDataSourceCharacter>(StringComparer.OrdinalIgnoreCase);
				foreach (var ds in _model.DataSources)
				{
					if (ds.Type == DataSourceType.Embedded)
					{
						var embedded = ds.Read<IEmbeddedDataSource>();
						IDataSourceUtility util;
						if (!utilDict.TryGetValue(embedded.Provider, out util))
						{
							util = this._bridgeFactory.GetUtility(embedded.Provider);
							utilDict[embedded.Provider] = util;
						}
						IDataSourceCharacter character;
						if (!characterDict.TryGetValue(embedded.Provider, out character))
						{
							character = new DataSourceCharacterResolver(util, embedded.Provider).Resolve();
							characterDict[embedded.Provider] = character;
						}
						ResolvedDatasourceInfo info = new ResolvedDatasourceInfo()
						{
							Title = "",
							ConnectionString = embedded.ConnectionString,
							Provider = embedded.Provider,
							DatasourceUtil = util,
							DatasourceCharacter = character
						};
						rtn.Add(ds.Id, info);
						util = null;
						character =	null;
					}
					else if (ds.Type == DataSourceType.Referenced)
					{
						var refDatasource = ds.Read<IReferencedDatasource>();
						var doc = await this._storageSession.FetchAsync<Grapecity.Enterprise.Server.Storage.Document>(refDatasource.DocumentId);
						var datasourceDefinition = await _storageSession.GetAttachmentContentAsync<Grapecity.Enterprise.Server.Storage.Document, DataSourceDocument>(doc);
						// Universe models refuse a referenced source whose connection string
						// carries tenant or user context tokens, throwing before that source is
						// added.
						if (this._model.Type == ModelType.Universe && (ConnectionStringChecker.HasTenantContextTokens(datasourceDefinition.ConnectionString) || ConnectionStringChecker.HasUserContextTokens(datasourceDefinition.ConnectionString)))
						{
							throw new InvalidOperationException("Datasource has TenantContext or UserContext");
						}
						string provider = datasourceDefinition.Provider;
						IDataSourceUtility util;
						if (!utilDict.TryGetValue(provider, out util))
						{
							util = this._bridgeFactory.GetUtility(datasourceDefinition.Provider);
							utilDict[provider] = util;
						}
						IDataSourceCharacter character;
						if (!characterDict.TryGetValue(provider, out character))
						{
							character = new DataSourceCharacterResolver(util, provider).Resolve();
							characterDict[provider] = character;
						}
						ResolvedDatasourceInfo info = new ResolvedDatasourceInfo()
						{
							Title = doc.Value.Title,
							ConnectionString = datasourceDefinition.ConnectionString,
							Provider = datasourceDefinition.Provider,
							DatasourceUtil = util,
							DatasourceCharacter = character
						};
						rtn.Add(ds.Id, info);
						util = null;
						character = null;
					}
					else
					{
						throw new InvalidOperationException($"Wrong enum DataSourceType value: {ds.Type}");
					}

				}
				return rtn;

			}
		}
		/// <summary>
		/// These converters take effect only when DataPreviewJsonSerializerSettings is passed to
		/// the serializer; the double, date and address converters cannot read JSON.
		/// </summary>
		static class JsonHelper
		{
			/// <summary>
			/// Each converter claims a distinct type, so each value type is written by one
			/// converter; doubles are rounded to 9 decimal places.
			/// </summary>
			public static JsonSerializerSettings DataPreviewJsonSerializerSettings = new JsonSerializerSettings
			{
				Converters = new JsonConverter[]
				{
					new NullValueJsonConverter(),
					new DoubleRoundingJsonConverter(9),
					new DateTimeRoundingJsonConverter(),
					new PhysicalAddressJsonConverter()
				}
			};

			/// <summary>
			/// Writes DBNull values from data rows as JSON null; reading gives back null rather
			/// than DBNull.
			/// </summary>
			class NullValueJsonConverter : JsonConverter
			{
				public override bool CanConvert(Type objectType)
					=> objectType.Equals(typeof(DBNull));


				public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
					=> null;

				public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
					=> writer.WriteNull();
			}

			/// <summary>
			/// Rounds doubles before writing, and the parameterless form uses 2 places. With 2
			/// places and AwayFromZero, 0.125 is written as 0.13, where Math.Round's default
			/// midpoint rule would give 0.12. Only double is claimed, so float and decimal are
			/// written unchanged.
			/// </summary>
			class DoubleRoundingJsonConverter : JsonConverter
			{
				private readonly int _precision;
				private readonly MidpointRounding _rounding;
				public DoubleRoundingJsonConverter() : this(2) { }
				public DoubleRoundingJsonConverter(int precision)
					: this(precision, MidpointRounding.AwayFromZero) { }
				public DoubleRoundingJsonConverter(int precision, MidpointRounding rounding)
				{
					_precision = precision;
					_rounding = rounding;
				}
				public override bool CanRead => false;
				public override bool CanConvert(Type objectType)
					=> objectType == typeof(double);

				public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
					=> throw new NotSupportedException();

				/// <summary>
				/// The cast relies on CanConvert having limited calls to boxed doubles.
				/// </summary>
				public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
					=> writer.WriteValue(Math.Round((double)value, _precision, _rounding));

			}


			/// <summary>
			/// Snaps DateTime and DateTimeOffset values to whole seconds through
			/// DateTimeRoundingHelper before writing.
			/// </summary>
			class DateTimeRoundingJsonConverter : JsonConverter
			{
				public override bool CanConvert(Type objectType)
					 => objectType == typeof(DateTime) || objectType == typeof(DateTimeOffset);
				public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
					 => throw new NotSupportedException();

				public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
				{
					writer.WriteValue(DateTimeRoundingHelper.RoundIfIsDatetimeValue(value));
				}
			}

			/// <summary>
			/// Writes a hardware address as two-digit uppercase hex bytes joined by hyphens. For
			/// example, bytes 0x00, 0x1A and 0x2B become "00-1A-2B", and an empty address becomes
			/// an empty string.
			/// </summary>
			class PhysicalAddressJsonConverter : JsonConverter
			{
				public override bool CanConvert(Type objectType)
					=> objectType == typeof(PhysicalAddress);


				public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
					=> throw new NotSupportedException();

				public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
				{
					var physicalAddress = (value as System.Net.NetworkInformation.PhysicalAddress).GetAddressBytes();
					StringBuilder ret = new StringBuilder();
					for (int i = 0; i < physicalAddress.Length; i++)
					{
						ret.Append(physicalAddress[i].ToString("X2"));
						if (i != physicalAddress.Length - 1)
						{
							ret.Append("-");
						}
					}

					writer.WriteValue(ret.ToString());
				}

			}

			private static class DateTimeRoundingHelper
			{
				/// <summary>
				/// The round-up branch checks against this, so adding ticks never passes DateTime's
				/// upper limit.
				/// </summary>
				private static readonly long MaxTicks = DateTime.MaxValue.Ticks;
				/// <summary>
				/// Half a second in 100-nanosecond ticks, since TimeSpan.TicksPerSecond is
				/// 10,000,000.
				/// </summary>
				private const long TicksHalfSecond = 5000000;

				//行情模型原来使用DataFrameGet，经测试发现比原生sql执行慢了4-5倍，两种方式返回的DateTime毫秒部分不同，导致消耗很多 CPU
				//优化了该逻辑之后发现还是比usql慢很多，但绝大部分内容都在 json 序列化里，优化没有意义
				//客户端采用了抹掉毫秒的方式统一数据格式，保证图表聚合后不出异常数据
				internal static object RoundIfIsDatetimeValue(object value)
				{

					// Rounds to the nearest second, and exactly half a second rounds down because
					// the test is strictly greater. For example, 12:00:00.7 leaves 7,000,000
					// ticks, which is above 5,000,000, so 3,000,000 are added to give 12:00:01.
					// 12:00:00.5 drops to 12:00:00. Near DateTime.MaxValue the value rounds down
					// instead of overflowing. AddTicks keeps the DateTime's Kind.
					if (value is DateTime dtime)
					{

						//此处不要通过额外方法获取相差的时间，再做时间相加，计算机在处理时间中10000信号值时代价太高，此处推荐方法如下
						var remainingTicks = dtime.Ticks % TimeSpan.TicksPerSecond;
						//减去时间中多余的ticks
						var remainingComplementTicks = TimeSpan.TicksPerSecond - remainingTicks;
						//余下的增加ticks是否大于0.5s

						return (remainingTicks > TicksHalfSecond && dtime.Ticks + remainingComplementTicks < MaxTicks) ?
								dtime.AddTicks(remainingComplementTicks) : dtime.AddTicks(-remainingTicks);
					}
					else if (value is DateTimeOffset dtOffset)
					{
						// The same rule applies to the offset value's own clock ticks; the offset
						// itself is unchanged.
						var remainingTicks = dtOffset.Ticks % TimeSpan.TicksPerSecond;
						var remainingArrangeTicks = remainingTicks > TicksHalfSecond ?
								TimeSpan.TicksPerSecond - remainingTicks : 0 - remainingTicks;
						return dtOffset.AddTicks(remainingArrangeTicks);
					}
					// Any other value is returned as given.
					return value;
				}
			}
		}
	}
}
