/*
 * Pairs a connection type that inherits all of its behaviour from the Postgres connection with a
 * provider-info type. Through the class attribute, that provider-info type reuses the Postgres
 * provider and only returns its own provider name, display name and category strings.
 */
using System;

using GrapeCity.Enterprise.Data.DataSource.Postgres;
using GrapeCity.Enterprise.Data.DataSource.Postgres.Internal;

namespace GrapeCity.Enterprise.Data.DataSource.GreenPlum
{
	[GrapeCity.Enterprise.Data.DataSource.Common.Provider.ProviderInfoAttributeAttribute(typeof(GreenPlumProviderInfo))]
	public class GcGreenPlumConnection:GrapeCity.Enterprise.Data.DataSource.Postgres.GcPostgresConnection
	{
		#region ctor
		public GcGreenPlumConnection()
		{
		}
		/// <summary>
		/// Hands the connection string to the Postgres base constructor unchanged.
		/// </summary>
		public GcGreenPlumConnection(String connectionString):base(connectionString)
		{
		}
		#endregion
	}
	public class GreenPlumProviderInfo:GrapeCity.Enterprise.Data.DataSource.Postgres.Internal.PostgresProviderInfo
	{
		public override String ProviderName
		{
			get { return "GreenPlum"; }
		}

		public override String DisplayName
		{
			get { return "GreenPlum"; }
		}

		public override String Category
		{
			get {return "RDBMS";}
		}
	}
}
