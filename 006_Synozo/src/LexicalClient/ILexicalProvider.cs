using System.Collections.Generic;
using System.ServiceModel;

namespace Synozo.LexicalClient
{
	/// <summary>
	/// Service contract of the lexical provider a lexical application (e.g. FieldWorks) offers
	/// once started: showing entries and reading and adding lexemes, senses and glosses.
	/// </summary>
	[ServiceContract]
	public interface ILexicalProvider
	{
		[OperationContract]
		void ShowEntry(string entry, EntryType entryType);

		[OperationContract]
		void ShowRelatedWords(string entry, EntryType entryType);

		[OperationContract]
		IEnumerable<LexicalEntry> Lexemes();

		[OperationContract]
		LexicalEntry GetLexeme(LexemeType type, string lexicalForm, int homograph);

		[OperationContract]
		void AddLexeme(LexicalEntry lexeme);

		[OperationContract]
		LexSense AddSenseToEntry(LexemeType type, string lexicalForm, int homograph);

		[OperationContract]
		LexGloss AddGlossToSense(LexemeType type, string lexicalForm, int homograph, string senseId, string language, string text);

		[OperationContract]
		void RemoveGloss(LexemeType type, string lexicalForm, int homograph, string senseId, string language);

		[OperationContract]
		void Save();
	}
}
