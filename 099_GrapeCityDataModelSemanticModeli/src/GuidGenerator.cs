using System;
using System.Diagnostics;

namespace GrapeCity.DataModel.SemanticModeling
{
	
	/// <summary>
	/// Generates guids; can be switched to a mock generator for testing.
	/// </summary>
	public class GuidGenerator
	{
		#region Instance
		private static GuidGenerator _instance;

		private static readonly Object _syncRoot = new Object();

		/// <summary>
		/// Initializes a new instance of the Guid generator.
		/// </summary>
		protected GuidGenerator()
		{
		}

		/// <summary>
		/// Returns the current Guid generator.
		/// </summary>
		internal static GuidGenerator Instance
		{
			get
			{
				// Implementation of double-check locking singleton pattern
				if (_instance == null)
				{
					// The second check under the lock stops two threads that both saw null from
					// each creating an instance.
					lock (_syncRoot)
					{
						if (_instance == null)
						{
							_instance = new GuidGenerator();
						}
					}
				}

				return _instance;
			}
		}		
		#endregion

		#region Selecting Guid generator
		/// <summary>
		/// Sets mock Guid generator. Returns ordinal values for non-empty guids.
		/// </summary>
		[Conditional("DEBUG"), Conditional("NUNIT")]
		public static void SetMockGuidGenerator()
		{
			// Calls are dropped at compile time unless the calling code defines DEBUG or NUNIT, so
			// other builds keep the real generator.
			lock (_syncRoot)
			{
				// Each call installs a fresh mock, which restarts its sequence.
				_instance = new MockGuidGenerator();
			}
		}

		/// <summary>
		/// Sets standard Guid generator.
		/// </summary>
		[Conditional("DEBUG"), Conditional("NUNIT")]
		public static void SetRealGuidGenerator()
		{
			lock (_syncRoot)
			{
				_instance = new GuidGenerator();
			}
		}
		
		#endregion
	
		#region Methods
		/// <summary>
		/// Generates a new guid.
		/// </summary>
		internal virtual Guid NewGuid()
		{
			return Guid.NewGuid();
		}
		#endregion
	}
}
