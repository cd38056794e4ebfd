using System;
using System.ServiceModel;

namespace Synozo.LexicalClient
{
	/// <summary>
	/// Service contract of a lexical service provider.
	/// </summary>
	[ServiceContract]
	public interface ILexicalServiceProvider
	{
		[OperationContract]
		Uri GetProviderLocation(string projhandle, string providerType);

		[OperationContract]
		int GetSupportedVersion(string providerType);

		/// <summary>
		/// No arguments or result; a call that completes without a fault shows the service answers.
		/// </summary>
		[OperationContract]
		void Ping();
	}
}
