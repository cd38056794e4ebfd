using Gecko;

namespace Adaptor
{
	/// <summary>
	/// The prompt service every editor's pages use (set once in FirefoxHtmlEditor's static
	/// constructor). The engine's prompt interface asks nothing of it here, so it has no members.
	/// </summary>
	internal class FilteredPromptService : nsIPromptService2
	{
	}
}
