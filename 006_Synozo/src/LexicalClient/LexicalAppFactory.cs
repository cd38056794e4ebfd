/*
 * Interface for factories that create lexical applications and report their type and installation.
 */
namespace Synozo.LexicalClient
{
	/// <summary>
	/// Creates lexical applications.
	/// </summary>
	public interface LexicalAppFactory
	{
		LexicalApp Create();

		LexicalApp Create(string projectName);

		LexicalAppType InternalType { get; }

		bool IsAppInstalled { get; }
	}
}
