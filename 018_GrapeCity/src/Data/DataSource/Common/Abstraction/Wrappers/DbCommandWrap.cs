/*
 * Wraps a provider-specific command. Most properties and Cancel/Prepare are forwarded to
 * UnderlyingCommand, while CommandText keeps the caller's text and the inner command gets a
 * patched copy. Before each synchronous execution, ConvertArrayParameter rebuilds the inner
 * parameters and text from the wrapper's GCDbParameter collection. It either swaps named @
 * parameters for the provider's positional placeholder in order of appearance, or renames them and
 * expands array values into one parameter per element. Subclasses supply the inner factories,
 * ProviderInfo and text patching, and readers are wrapped in a CachedReader when the parent
 * connection enables caching.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
namespace GrapeCity.Data.DataSource.Common.Abstraction.Wrappers
{
	public abstract class DbCommandWrap<TInnerConnection, TInnerCommand, TInnerParameter> : DbCommand, ISupportNativeCommand
		where TInnerConnection : DbConnection, new()
		where TInnerCommand : DbCommand, new()
		where TInnerParameter : DbParameter
	{
		/// <summary>
		/// Matches @ followed by a letter or underscore and up to 31 more letters, underscores or
		/// digits; for a longer name, only its first 32 characters after the @ are matched.
		/// </summary>
		private static Regex _parameterReg = new Regex("@[\\p{L}_][\\p{L}_\\d]{0,31}", RegexOptions.Compiled);

		private readonly string _connectionTypeName = typeof(TInnerConnection).Name;

		private readonly string _commandTypeName = typeof(TInnerCommand).Name;

		protected ILogger Logger = Log.ForContext<TInnerCommand>();

		/// <summary>
		/// Callers add parameters here; the inner command's parameter list is filled from this
		/// collection only during execution.
		/// </summary>
		protected GCDbParameterCollection _parameterCollection = new GCDbParameterCollection();

		private string _topCommandText = string.Empty;

		protected DbConnectionWrap<TInnerConnection, TInnerCommand, TInnerParameter> ParentConnection { get; private set; }

		public TInnerCommand UnderlyingCommand { get; }

		protected override DbParameterCollection DbParameterCollection
		{
			get { return _parameterCollection; }
		}

		protected override DbParameter CreateDbParameter()
		{
			return new GCDbParameter();
		}

		/// <summary>
		/// Leaves ParentConnection null, so Connection must be set before ExecuteReader on the
		/// non-native path reads its cache settings.
		/// </summary>
		protected DbCommandWrap()
		{
			UnderlyingCommand = new TInnerCommand();
			Logger?.Debug($"'{_commandTypeName}' command created.");
		}

		protected DbCommandWrap(DbConnectionWrap<TInnerConnection, TInnerCommand, TInnerParameter> connection)
		{
			ParentConnection = connection;
			UnderlyingCommand = CreateInnerCommand(connection.UnderlyingConnection);
			Logger?.Debug($"'{_commandTypeName}' command created.");
		}

		public override string CommandText
		{
			get { return _topCommandText; }
			set
			{
				// The caller's text is kept as the visible CommandText; the rewrite done by
				// ConvertArrayParameter is applied to the inner command only.
				_topCommandText = value;
				UnderlyingCommand.CommandText = value != null ? PatchCommandText(value) : null;
				Logger?.Debug($"CommandText set to '{value}'.");
			}
		}

		public override int CommandTimeout
		{
			get { return UnderlyingCommand.CommandTimeout; }
			set { UnderlyingCommand.CommandTimeout = value; }
		}

		public override CommandType CommandType
		{
			get { return UnderlyingCommand.CommandType; }
			set
			{
				UnderlyingCommand.CommandType = value;
				Logger?.Debug($"CommandType set to '{value}'.");
			}
		}

		protected override DbTransaction DbTransaction
		{
			get { return UnderlyingCommand.Transaction; }
			set { UnderlyingCommand.Transaction = value; }
		}

		protected override DbConnection DbConnection
		{
			get
			{
				return ParentConnection;
			}
			set
			{

				// The value must be a DbConnectionWrap with the same type arguments or the cast
				// throws; a null value fails when UnderlyingConnection is read.
				var conn = (DbConnectionWrap<TInnerConnection, TInnerCommand, TInnerParameter>)value;
				ParentConnection = conn;
				UnderlyingCommand.Connection = conn.UnderlyingConnection;
			}
		}

		public override bool DesignTimeVisible
		{
			get { return UnderlyingCommand.DesignTimeVisible; }
			set { UnderlyingCommand.DesignTimeVisible = value; }
		}

		public override UpdateRowSource UpdatedRowSource
		{
			get { return UnderlyingCommand.UpdatedRowSource; }
			set { UnderlyingCommand.UpdatedRowSource = value; }
		}

		public override void Cancel()
		{
			UnderlyingCommand.Cancel();
		}

		public override void Prepare()
		{
			UnderlyingCommand.Prepare();
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			// The native path skips both ConvertDbDataReader and the reader cache.
			if (IsNativeQuery)
				return ExecuteDbDataReaderNative();

			Logger?.Debug("Invoking ExecuteDbDataReader method...");
			ConvertArrayParameter();

			var dbDataReader = ConvertDbDataReader(UnderlyingCommand.ExecuteReader(behavior));
			// Caching needs the flag and a positive row count, e.g. 500 buffers up to 500 rows
			// ahead; no release callback is given to the CachedReader.
			if (ParentConnection.EnableReaderCache && ParentConnection.OverallReaderCachedRows != null && ParentConnection.OverallReaderCachedRows > 0)
			{
				return new CachedReader(dbDataReader, ParentConnection.OverallReaderCachedRows.Value);
			}
			return dbDataReader;
		}

		private DbDataReader ExecuteDbDataReaderNative()
		{
			Logger?.Debug("Invoking ExecuteNativeQuery method...");
			ConvertArrayParameter();
			return ExecuteNativeQuery();
		}

		protected virtual DbDataReader ConvertDbDataReader(DbDataReader innercommandDataReader)
		{
			return innercommandDataReader;
		}

		public override int ExecuteNonQuery()
		{
			Logger?.Debug("Invoking ExecuteNonQuery method...");
			ConvertArrayParameter();
			return UnderlyingCommand.ExecuteNonQuery();
		}

		public override object ExecuteScalar()
		{
			Logger?.Debug("Invoking ExecuteScalar method...");
			ConvertArrayParameter();
			return UnderlyingCommand.ExecuteScalar();
		}

		protected override Task<DbDataReader> ExecuteDbDataReaderAsync(CommandBehavior behavior, CancellationToken cancellationToken)
		{
			Logger?.Debug("Invoking ExecuteDbDataReaderAsync method...");
			// The base implementation runs the synchronous method, which performs the parameter
			// conversion.
			return base.ExecuteDbDataReaderAsync(behavior, cancellationToken);
		}

		public override Task<int> ExecuteNonQueryAsync(CancellationToken cancellationToken)
		{
			Logger?.Debug("Invoking ExecuteNonQueryAsync method...");
			return base.ExecuteNonQueryAsync(cancellationToken);
		}

		public override Task<object> ExecuteScalarAsync(CancellationToken cancellationToken)
		{
			Logger?.Debug("Invoking ExecuteScalarAsync method...");
			return base.ExecuteScalarAsync(cancellationToken);
		}

		protected override void Dispose(bool disposing)
		{
			UnderlyingCommand?.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Yields every placeholder occurrence in text order, repeats included, which is what
		/// positional binding needs.
		/// </summary>
		private static IEnumerable<string> ReadParameterSequence(string command)
		{
			var match = _parameterReg.Match(command);
			while (match.Success)
			{
				yield return match.Value;
				match = match.NextMatch();
			}
		}

		/// <summary>
		/// Used for providers with positional placeholders. Each occurrence of a name adds its
		/// value again, and when conversion is on an array value adds one value per element. Every
		/// value becomes an inner parameter named by FuncQuoteParameter(string.Empty).Item2, and
		/// each distinct name maps to Item1, repeated once per element and comma-joined.
		/// </summary>
		private (Dictionary<string, string>, List<TInnerParameter>) GetIndexedTextAndParameters(string commandText,
			GCDbParameterCollection parameterCollection, ProviderInfoBase providerInfo, bool NeedArrayParameterConversion)
		{
			var extParametersValue = new List<object>();
			Dictionary<string, int> listParameters = new Dictionary<string, int>();
			var parameters = ReadParameterSequence(commandText);
			foreach (var parameter in parameters)
			{
				var param = parameterCollection[parameter];
				if (param.Value != null && param.Value.GetType().IsArray && NeedArrayParameterConversion)
				{
					var array = (Array)param.Value;
					listParameters[parameter] = array.Length;
					for (int j = 0; j < array.Length; j++)
					{
						var value = array.GetValue(j);
						extParametersValue.Add(value);
					}
				}
				else
					extParametersValue.Add(param.Value);
			}

			var extParameters = extParametersValue.Select(valu => CreateInnerParameter(new GCDbParameter(providerInfo.FuncQuoteParameter(string.Empty).Item2, valu))).ToList();

			return (parameters.Distinct().ToDictionary(s => s,
				v =>
				{
					if (listParameters.TryGetValue(v, out int valueCount))
					{
						// Example: with placeholder ? and @ids holding three elements, @ids
						// becomes ?,?,? and three parameters are added in order.
						return string.Join(",", Enumerable.Repeat(string.Empty, valueCount).Select(s => providerInfo.FuncQuoteParameter(string.Empty).Item1).ToArray());
					}

					return providerInfo.FuncQuoteParameter(string.Empty).Item1;
				}), extParameters);
		}


		/// <summary>
		/// Names not in the map are left as written.
		/// </summary>
		private string ReplaceParameter(string commandText, IDictionary<string, string> replaces)
		{
			return _parameterReg.Replace(commandText, s => replaces.TryGetValue(s.Value, out var v) ? v : s.Value);
		}

		/// <summary>
		/// Called before every execution; it always starts from CommandText and clears the inner
		/// list before refilling it, so repeated runs do not compound.
		/// </summary>
		protected void ConvertArrayParameter()
		{
			var rnd = new Random();
			List<TInnerParameter> extParameters = new List<TInnerParameter>();
			Dictionary<string, string> replaces = new Dictionary<string, string>();
			if (ProviderInfo.FuncIndexedParametersRequired())
			{
				(replaces, extParameters) = GetIndexedTextAndParameters(CommandText, _parameterCollection, ProviderInfo, NeedArrayParameterConversion);
			}
			else
			{
				// Pairs each original @name with its replacement text, in collection order.
				var newNames = new List<(string, List<string>)>();

				for (var i = 0; i < _parameterCollection.Count; i++)
				{
					var parameter = _parameterCollection[i];
					if (parameter.Value != null && parameter.Value.GetType().IsArray && NeedArrayParameterConversion)
					{
						var values = new List<string>();
						// A random eight-character prefix keeps one array's per-element names
						// apart from other parameter names; elements are named prefix+0, prefix+1,
						// and so on.
						var randomWord = string.Concat(Enumerable.Range(0, 8).Select(i => (char)rnd.Next(0x61, 0x7B)));
						var array = (Array)parameter.Value;
						for (var index = 0; index < array.Length; index++)
						{
							var value = array.GetValue(index);
							var theParameter = ProviderInfo.FuncQuoteParameter(randomWord + index);
							values.Add(GetPrimitiveParameterNameText(theParameter.Item1, value));
							var param = new GCDbParameter(theParameter.Item2, value);

							var extParam = CreateInnerParameter(param);
							extParameters.Add(extParam);
						}
						// TrimStart drops every leading @ and one is added back, so the key
						// matches the regex hits in the text whatever form the name was given in.
						newNames.Add(($"@{parameter.ParameterName.TrimStart('@')}", values));
					}
					else
					{
						extParameters.Add(CreateInnerParameter((GCDbParameter)parameter));
						var nameInSql = parameter.ParameterName.TrimStart('@');
						var oldName = "@" + nameInSql;
						// Subclasses may turn the quoted name into provider-specific text for this
						// value through GetPrimitiveParameterNameText.
						var newName = GetPrimitiveParameterNameText(ProviderInfo.FuncQuoteParameter(nameInSql).Item1, parameter.Value);
						newNames.Add((oldName, new List<string> { newName }));
					}
				}

				// Two parameters whose names are equal once leading @ signs are dropped make
				// ToDictionary throw ArgumentException.
				replaces = newNames.ToDictionary(s => s.Item1, v => string.Join(",", v.Item2));
			}

			// With no parameters the inner list is left untouched, and with no replacements the
			// inner text stays as the CommandText setter patched it.
			if (extParameters.Any())
			{
				UnderlyingCommand.Parameters.Clear();
				foreach (var param in extParameters)
					UnderlyingCommand.Parameters.Add(param);
				Logger?.Debug($"Command parameters are re-arranged. Count={UnderlyingCommand.Parameters.Count}.");
			}

			if (replaces.Any())
			{
				// The rewritten text is patched and set on the inner command only, so the caller's
				// text stays visible to callers.
				UnderlyingCommand.CommandText = PatchCommandText(ReplaceParameter(CommandText, replaces));
				Logger?.Debug($"Command parameter names updated. CommandText changed to '{UnderlyingCommand.CommandText}'.");
			}
		}

		protected abstract TInnerCommand CreateInnerCommand(TInnerConnection connection);

		protected virtual bool isDiscardMilliseconds
		{
			get { return true; }
		}

		/// <summary>
		/// Hook applied to every text given to the inner command, both in the CommandText setter
		/// and after parameter replacement.
		/// </summary>
		protected virtual string PatchCommandText(string commandText)
		{
			return commandText;
		}

		protected abstract TInnerParameter CreateInnerParameter(GCDbParameter genericParameter);

		public virtual bool IsNativeQuery
		{
			get { return false; }
		}

		/// <summary>
		/// Reached only when a subclass reports IsNativeQuery as true without overriding this
		/// method.
		/// </summary>
		protected virtual DbDataReader ExecuteNativeQuery()
		{
			throw new NotImplementedException();
		}


		protected virtual string GetPrimitiveParameterNameText(string nameInSql, object value)
		{
			return nameInSql;
		}

		/// <summary>
		/// When false, array values are passed as single parameters without expansion.
		/// </summary>
		protected abstract bool NeedArrayParameterConversion { get; }
		protected virtual string ReplaceWithPrimitiveParameterName(string commandText)
		{
			return commandText;
		}

		protected abstract ProviderInfoBase ProviderInfo { get; }
	}
}
