namespace SOLTATRO.FieldWorks.FwCoreDlgs
{
	using System.ComponentModel;
	using System.Globalization;
	using System.Resources;

	[System.Diagnostics.DebuggerNonUserCode]
	[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	internal class FwCoreDlgs
	{
		private static ResourceManager resourceMan;
		private static CultureInfo resourceCulture;

		internal FwCoreDlgs()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (ReferenceEquals(resourceMan, null))
				{
					ResourceManager temp = new ResourceManager("SOLTATRO.FieldWorks.FwCoreDlgs.FwCoreDlgs", typeof(FwCoreDlgs).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		internal static string khtpBulkReplaceTitle { get { return ResourceManager.GetString("khtpBulkReplaceTitle", resourceCulture); } }
		internal static string ks_Close { get { return ResourceManager.GetString("ks_Close", resourceCulture); } }
		internal static string ksAlreadyExists { get { return ResourceManager.GetString("ksAlreadyExists", resourceCulture); } }
		internal static string ksAnalWsChangedMsg { get { return ResourceManager.GetString("ksAnalWsChangedMsg", resourceCulture); } }
		internal static string ksAvailDataForX { get { return ResourceManager.GetString("ksAvailDataForX", resourceCulture); } }
		internal static string ksAvailFeatsForX { get { return ResourceManager.GetString("ksAvailFeatsForX", resourceCulture); } }
		internal static string ksBdStemMenuCmd { get { return ResourceManager.GetString("ksBdStemMenuCmd", resourceCulture); } }
		internal static string ksBrowseForFile { get { return ResourceManager.GetString("ksBrowseForFile", resourceCulture); } }
		internal static string ksCannotReplaceDisplayedPicture { get { return ResourceManager.GetString("ksCannotReplaceDisplayedPicture", resourceCulture); } }
		internal static string ksCannotSetFocus { get { return ResourceManager.GetString("ksCannotSetFocus", resourceCulture); } }
		internal static string ksCannotUseProcessor { get { return ResourceManager.GetString("ksCannotUseProcessor", resourceCulture); } }
		internal static string ksCautions { get { return ResourceManager.GetString("ksCautions", resourceCulture); } }
		internal static string ksCCTable { get { return ResourceManager.GetString("ksCCTable", resourceCulture); } }
		internal static string ksChangedExtLinksRootDir { get { return ResourceManager.GetString("ksChangedExtLinksRootDir", resourceCulture); } }
		internal static string ksCodePageDisplay { get { return ResourceManager.GetString("ksCodePageDisplay", resourceCulture); } }
		internal static string ksCompiledTECKit { get { return ResourceManager.GetString("ksCompiledTECKit", resourceCulture); } }
		internal static string ksConverters { get { return ResourceManager.GetString("ksConverters", resourceCulture); } }
		internal static string ksCopyFile { get { return ResourceManager.GetString("ksCopyFile", resourceCulture); } }
		internal static string ksDeletePictureBeforeReplacingFile { get { return ResourceManager.GetString("ksDeletePictureBeforeReplacingFile", resourceCulture); } }
		internal static string ksDescription { get { return ResourceManager.GetString("ksDescription", resourceCulture); } }
		internal static string ksEncliticMenuCmd { get { return ResourceManager.GetString("ksEncliticMenuCmd", resourceCulture); } }
		internal static string ksEnterRE { get { return ResourceManager.GetString("ksEnterRE", resourceCulture); } }
		internal static string ksError { get { return ResourceManager.GetString("ksError", resourceCulture); } }
		internal static string ksExternalLinksFolder { get { return ResourceManager.GetString("ksExternalLinksFolder", resourceCulture); } }
		internal static string ksFindCCTableFile { get { return ResourceManager.GetString("ksFindCCTableFile", resourceCulture); } }
		internal static string ksFindConvMappingFile { get { return ResourceManager.GetString("ksFindConvMappingFile", resourceCulture); } }
		internal static string ksFindUnknownSpecFile { get { return ResourceManager.GetString("ksFindUnknownSpecFile", resourceCulture); } }
		internal static string ksFwProjectUtilities { get { return ResourceManager.GetString("ksFwProjectUtilities", resourceCulture); } }
		internal static string ksFwWsSyncProblem { get { return ResourceManager.GetString("ksFwWsSyncProblem", resourceCulture); } }
		internal static string ksHelp { get { return ResourceManager.GetString("ksHelp", resourceCulture); } }
		internal static string ksIllegalChars { get { return ResourceManager.GetString("ksIllegalChars", resourceCulture); } }
		internal static string ksIllegalNameMsg { get { return ResourceManager.GetString("ksIllegalNameMsg", resourceCulture); } }
		internal static string ksInfixMenuCmd { get { return ResourceManager.GetString("ksInfixMenuCmd", resourceCulture); } }
		internal static string ksInvalidSortSpec { get { return ResourceManager.GetString("ksInvalidSortSpec", resourceCulture); } }
		internal static string ksLDFNotLoaded { get { return ResourceManager.GetString("ksLDFNotLoaded", resourceCulture); } }
		internal static string ksLeaveFile { get { return ResourceManager.GetString("ksLeaveFile", resourceCulture); } }
		internal static string ksMorphemeBreakHelp { get { return ResourceManager.GetString("ksMorphemeBreakHelp", resourceCulture); } }
		internal static string ksMoveFile { get { return ResourceManager.GetString("ksMoveFile", resourceCulture); } }
		internal static string ksMoveOrCopyFile { get { return ResourceManager.GetString("ksMoveOrCopyFile", resourceCulture); } }
		internal static string ksMoveOrCopyFileToExtDir { get { return ResourceManager.GetString("ksMoveOrCopyFileToExtDir", resourceCulture); } }
		internal static string ksMoveOrCopyToNewDir { get { return ResourceManager.GetString("ksMoveOrCopyToNewDir", resourceCulture); } }
		internal static string ksNeedTextSelection { get { return ResourceManager.GetString("ksNeedTextSelection", resourceCulture); } }
		internal static string ksNew { get { return ResourceManager.GetString("ksNew", resourceCulture); } }
		internal static string ksNewFolder { get { return ResourceManager.GetString("ksNewFolder", resourceCulture); } }
		internal static string ksNLPFolderCompressed { get { return ResourceManager.GetString("ksNLPFolderCompressed", resourceCulture); } }
		internal static string ksNLPFolderEncrypted { get { return ResourceManager.GetString("ksNLPFolderEncrypted", resourceCulture); } }
		internal static string ksNLPFolderError { get { return ResourceManager.GetString("ksNLPFolderError", resourceCulture); } }
		internal static string ksNoUnicodeToUnicode { get { return ResourceManager.GetString("ksNoUnicodeToUnicode", resourceCulture); } }
		internal static string ksPrefixMenuCmd { get { return ResourceManager.GetString("ksPrefixMenuCmd", resourceCulture); } }
		internal static string ksPreviousFolder { get { return ResourceManager.GetString("ksPreviousFolder", resourceCulture); } }
		internal static string ksProcliticMenuCmd { get { return ResourceManager.GetString("ksProcliticMenuCmd", resourceCulture); } }
		internal static string ksQuestions { get { return ResourceManager.GetString("ksQuestions", resourceCulture); } }
		internal static string ksREAlternation { get { return ResourceManager.GetString("ksREAlternation", resourceCulture); } }
		internal static string ksREAnyChar { get { return ResourceManager.GetString("ksREAnyChar", resourceCulture); } }
		internal static string ksREBeginLine { get { return ResourceManager.GetString("ksREBeginLine", resourceCulture); } }
		internal static string ksREBoundaryChar { get { return ResourceManager.GetString("ksREBoundaryChar", resourceCulture); } }
		internal static string ksRECharFromSet { get { return ResourceManager.GetString("ksRECharFromSet", resourceCulture); } }
		internal static string ksRECharNotFromSet { get { return ResourceManager.GetString("ksRECharNotFromSet", resourceCulture); } }
		internal static string ksREDigitChar { get { return ResourceManager.GetString("ksREDigitChar", resourceCulture); } }
		internal static string ksREEndLine { get { return ResourceManager.GetString("ksREEndLine", resourceCulture); } }
		internal static string ksREFirstCapture { get { return ResourceManager.GetString("ksREFirstCapture", resourceCulture); } }
		internal static string ksREGrouping { get { return ResourceManager.GetString("ksREGrouping", resourceCulture); } }
		internal static string ksREHelp { get { return ResourceManager.GetString("ksREHelp", resourceCulture); } }
		internal static string ksRemovingEnWs { get { return ResourceManager.GetString("ksRemovingEnWs", resourceCulture); } }
		internal static string ksRemovingEnWsMsg { get { return ResourceManager.GetString("ksRemovingEnWsMsg", resourceCulture); } }
		internal static string ksRENonboundaryChar { get { return ResourceManager.GetString("ksRENonboundaryChar", resourceCulture); } }
		internal static string ksRENondigitChar { get { return ResourceManager.GetString("ksRENondigitChar", resourceCulture); } }
		internal static string ksRENonspaceChar { get { return ResourceManager.GetString("ksRENonspaceChar", resourceCulture); } }
		internal static string ksRENonwordChar { get { return ResourceManager.GetString("ksRENonwordChar", resourceCulture); } }
		internal static string ksRENthCapture { get { return ResourceManager.GetString("ksRENthCapture", resourceCulture); } }
		internal static string ksRENTimes { get { return ResourceManager.GetString("ksRENTimes", resourceCulture); } }
		internal static string ksREOneOrMore { get { return ResourceManager.GetString("ksREOneOrMore", resourceCulture); } }
		internal static string ksREOptional { get { return ResourceManager.GetString("ksREOptional", resourceCulture); } }
		internal static string ksREQuoteMeta { get { return ResourceManager.GetString("ksREQuoteMeta", resourceCulture); } }
		internal static string ksRESecondCapture { get { return ResourceManager.GetString("ksRESecondCapture", resourceCulture); } }
		internal static string ksRESpaceChar { get { return ResourceManager.GetString("ksRESpaceChar", resourceCulture); } }
		internal static string ksREThirdCapture { get { return ResourceManager.GetString("ksREThirdCapture", resourceCulture); } }
		internal static string ksREWordChar { get { return ResourceManager.GetString("ksREWordChar", resourceCulture); } }
		internal static string ksREZeroOrMore { get { return ResourceManager.GetString("ksREZeroOrMore", resourceCulture); } }
		internal static string ksRunUtilities { get { return ResourceManager.GetString("ksRunUtilities", resourceCulture); } }
		internal static string ksSelectAvailFeatsForX { get { return ResourceManager.GetString("ksSelectAvailFeatsForX", resourceCulture); } }
		internal static string ksSimulfixMenuCmd { get { return ResourceManager.GetString("ksSimulfixMenuCmd", resourceCulture); } }
		internal static string ksSortSpecError { get { return ResourceManager.GetString("ksSortSpecError", resourceCulture); } }
		internal static string ksSpecifiesActualEC { get { return ResourceManager.GetString("ksSpecifiesActualEC", resourceCulture); } }
		internal static string ksSpecifiesCCTable { get { return ResourceManager.GetString("ksSpecifiesCCTable", resourceCulture); } }
		internal static string ksSpecifiesICUTrans { get { return ResourceManager.GetString("ksSpecifiesICUTrans", resourceCulture); } }
		internal static string ksSpecifiesTECkitFile { get { return ResourceManager.GetString("ksSpecifiesTECkitFile", resourceCulture); } }
		internal static string ksStemMenuCmd { get { return ResourceManager.GetString("ksStemMenuCmd", resourceCulture); } }
		internal static string ksSuffixMenuCmd { get { return ResourceManager.GetString("ksSuffixMenuCmd", resourceCulture); } }
		internal static string ksSuprafixMenuCmd { get { return ResourceManager.GetString("ksSuprafixMenuCmd", resourceCulture); } }
		internal static string ksTECkitMapping { get { return ResourceManager.GetString("ksTECkitMapping", resourceCulture); } }
		internal static string kstidAddPuaTitle { get { return ResourceManager.GetString("kstidAddPuaTitle", resourceCulture); } }
		internal static string kstidAutoAddEnglish { get { return ResourceManager.GetString("kstidAutoAddEnglish", resourceCulture); } }
		internal static string kstidBuiltIn { get { return ResourceManager.GetString("kstidBuiltIn", resourceCulture); } }
		internal static string kstidCannotInstallWS { get { return ResourceManager.GetString("kstidCannotInstallWS", resourceCulture); } }
		internal static string kstidCantChangeUserWs { get { return ResourceManager.GetString("kstidCantChangeUserWs", resourceCulture); } }
		internal static string kstidCantCreateDuplicateWs { get { return ResourceManager.GetString("kstidCantCreateDuplicateWs", resourceCulture); } }
		internal static string kstidCantOverwriteWsInDb { get { return ResourceManager.GetString("kstidCantOverwriteWsInDb", resourceCulture); } }
		internal static string kstidChangesAreLost { get { return ResourceManager.GetString("kstidChangesAreLost", resourceCulture); } }
		internal static string kstidChangingProjectName { get { return ResourceManager.GetString("kstidChangingProjectName", resourceCulture); } }
		internal static string kstidClose { get { return ResourceManager.GetString("kstidClose", resourceCulture); } }
		internal static string kstidConfirmDelete { get { return ResourceManager.GetString("kstidConfirmDelete", resourceCulture); } }
		internal static string kstidCopyStyleNameFormat { get { return ResourceManager.GetString("kstidCopyStyleNameFormat", resourceCulture); } }
		internal static string kstidCopyStyleNameFormatNumber { get { return ResourceManager.GetString("kstidCopyStyleNameFormatNumber", resourceCulture); } }
		internal static string kstidCreateLangProjCaption { get { return ResourceManager.GetString("kstidCreateLangProjCaption", resourceCulture); } }
		internal static string kstidCreatingDB { get { return ResourceManager.GetString("kstidCreatingDB", resourceCulture); } }
		internal static string kstidCreatingWS { get { return ResourceManager.GetString("kstidCreatingWS", resourceCulture); } }
		internal static string kstidDeleteLabel { get { return ResourceManager.GetString("kstidDeleteLabel", resourceCulture); } }
		internal static string kstidDestFolderMustBeInExtLinks { get { return ResourceManager.GetString("kstidDestFolderMustBeInExtLinks", resourceCulture); } }
		internal static string kstidEncoderNotAvailable { get { return ResourceManager.GetString("kstidEncoderNotAvailable", resourceCulture); } }
		internal static string kstidErrApp { get { return ResourceManager.GetString("kstidErrApp", resourceCulture); } }
		internal static string kstidErrorAccessingEncConverters { get { return ResourceManager.GetString("kstidErrorAccessingEncConverters", resourceCulture); } }
		internal static string kstidErrorInRegEx { get { return ResourceManager.GetString("kstidErrorInRegEx", resourceCulture); } }
		internal static string kstidErrorInRegExHeader { get { return ResourceManager.GetString("kstidErrorInRegExHeader", resourceCulture); } }
		internal static string kstidErrorInstallingWS { get { return ResourceManager.GetString("kstidErrorInstallingWS", resourceCulture); } }
		internal static string kstidErrorNewDb { get { return ResourceManager.GetString("kstidErrorNewDb", resourceCulture); } }
		internal static string kstidErrorSavingWs { get { return ResourceManager.GetString("kstidErrorSavingWs", resourceCulture); } }
		internal static string kstidErrPathToLong { get { return ResourceManager.GetString("kstidErrPathToLong", resourceCulture); } }
		internal static string kstidFindLessButtonText { get { return ResourceManager.GetString("kstidFindLessButtonText", resourceCulture); } }
		internal static string kstidFindMystery { get { return ResourceManager.GetString("kstidFindMystery", resourceCulture); } }
		internal static string kstidInitializingDB { get { return ResourceManager.GetString("kstidInitializingDB", resourceCulture); } }
		internal static string kstidInsertPictureChooseFileCaption { get { return ResourceManager.GetString("kstidInsertPictureChooseFileCaption", resourceCulture); } }
		internal static string kstidInsertPictureReadError { get { return ResourceManager.GetString("kstidInsertPictureReadError", resourceCulture); } }
		internal static string kstidInsertPictureReadErrorCaption { get { return ResourceManager.GetString("kstidInsertPictureReadErrorCaption", resourceCulture); } }
		internal static string kstidInvalidXMlFile { get { return ResourceManager.GetString("kstidInvalidXMlFile", resourceCulture); } }
		internal static string kstidLocaleAlreadyInLanguages { get { return ResourceManager.GetString("kstidLocaleAlreadyInLanguages", resourceCulture); } }
		internal static string kstidLoneDiacriticNotValid { get { return ResourceManager.GetString("kstidLoneDiacriticNotValid", resourceCulture); } }
		internal static string kstidMessageIntro { get { return ResourceManager.GetString("kstidMessageIntro", resourceCulture); } }
		internal static string kstidMessageWarning { get { return ResourceManager.GetString("kstidMessageWarning", resourceCulture); } }
		internal static string kstidModifyPuaTitle { get { return ResourceManager.GetString("kstidModifyPuaTitle", resourceCulture); } }
		internal static string kstidMultipleStyles { get { return ResourceManager.GetString("kstidMultipleStyles", resourceCulture); } }
		internal static string kstidMultipleStylesMultipleWS { get { return ResourceManager.GetString("kstidMultipleStylesMultipleWS", resourceCulture); } }
		internal static string kstidMultipleStylesOneWS { get { return ResourceManager.GetString("kstidMultipleStylesOneWS", resourceCulture); } }
		internal static string kstidMultipleWritingSystems { get { return ResourceManager.GetString("kstidMultipleWritingSystems", resourceCulture); } }
		internal static string kstidNewCharacterStyle { get { return ResourceManager.GetString("kstidNewCharacterStyle", resourceCulture); } }
		internal static string kstidNewCharacterStyleWithNumber { get { return ResourceManager.GetString("kstidNewCharacterStyleWithNumber", resourceCulture); } }
		internal static string kstidNewParagraphStyle { get { return ResourceManager.GetString("kstidNewParagraphStyle", resourceCulture); } }
		internal static string kstidNewParagraphStyleWithNumber { get { return ResourceManager.GetString("kstidNewParagraphStyleWithNumber", resourceCulture); } }
		internal static string kstidNewUser { get { return ResourceManager.GetString("kstidNewUser", resourceCulture); } }
		internal static string kstidNoLanguageDefinition { get { return ResourceManager.GetString("kstidNoLanguageDefinition", resourceCulture); } }
		internal static string kstidNoMatchMsg { get { return ResourceManager.GetString("kstidNoMatchMsg", resourceCulture); } }
		internal static string kstidNoMoreMatchesMsg { get { return ResourceManager.GetString("kstidNoMoreMatchesMsg", resourceCulture); } }
		internal static string kstidNone { get { return ResourceManager.GetString("kstidNone", resourceCulture); } }
		internal static string kstidNonUnicodeFileError { get { return ResourceManager.GetString("kstidNonUnicodeFileError", resourceCulture); } }
		internal static string kstidNoStyle { get { return ResourceManager.GetString("kstidNoStyle", resourceCulture); } }
		internal static string kstidNotAvailable { get { return ResourceManager.GetString("kstidNotAvailable", resourceCulture); } }
		internal static string kstidNotInstalled { get { return ResourceManager.GetString("kstidNotInstalled", resourceCulture); } }
		internal static string kstidNoTokensFoundInCurrentScriptureProj { get { return ResourceManager.GetString("kstidNoTokensFoundInCurrentScriptureProj", resourceCulture); } }
		internal static string kstidNoTokensFoundInFile { get { return ResourceManager.GetString("kstidNoTokensFoundInFile", resourceCulture); } }
		internal static string kstidNwsCaption { get { return ResourceManager.GetString("kstidNwsCaption", resourceCulture); } }
		internal static string kstidOneStyleMultipleWS { get { return ResourceManager.GetString("kstidOneStyleMultipleWS", resourceCulture); } }
		internal static string kstidOneStyleOneWS { get { return ResourceManager.GetString("kstidOneStyleOneWS", resourceCulture); } }
		internal static string kstidOpen { get { return ResourceManager.GetString("kstidOpen", resourceCulture); } }
		internal static string kstidOverwriteRules { get { return ResourceManager.GetString("kstidOverwriteRules", resourceCulture); } }
		internal static string kstidOverwriteRulesCaption { get { return ResourceManager.GetString("kstidOverwriteRulesCaption", resourceCulture); } }
		internal static string kstidOverwriteUnicode { get { return ResourceManager.GetString("kstidOverwriteUnicode", resourceCulture); } }
		internal static string kstidOverwriteUserCode { get { return ResourceManager.GetString("kstidOverwriteUserCode", resourceCulture); } }
		internal static string kstidPictureUnavailable { get { return ResourceManager.GetString("kstidPictureUnavailable", resourceCulture); } }
		internal static string kstidReplaceAllDone { get { return ResourceManager.GetString("kstidReplaceAllDone", resourceCulture); } }
		internal static string kstidReplaceAllStopped { get { return ResourceManager.GetString("kstidReplaceAllStopped", resourceCulture); } }
		internal static string kstidSelectExternalLinksSubFolder { get { return ResourceManager.GetString("kstidSelectExternalLinksSubFolder", resourceCulture); } }
		internal static string kstidStop { get { return ResourceManager.GetString("kstidStop", resourceCulture); } }
		internal static string kstidTooBadWsAlreadyInDb { get { return ResourceManager.GetString("kstidTooBadWsAlreadyInDb", resourceCulture); } }
		internal static string kstidUnregistered { get { return ResourceManager.GetString("kstidUnregistered", resourceCulture); } }
		internal static string kstidWarning { get { return ResourceManager.GetString("kstidWarning", resourceCulture); } }
		internal static string kstidWsAlreadyInDb { get { return ResourceManager.GetString("kstidWsAlreadyInDb", resourceCulture); } }
		internal static string kstidWspLabel { get { return ResourceManager.GetString("kstidWspLabel", resourceCulture); } }
		internal static string kstidWsPropsCloseAdvancedButtonText { get { return ResourceManager.GetString("kstidWsPropsCloseAdvancedButtonText", resourceCulture); } }
		internal static string ksUtilities { get { return ResourceManager.GetString("ksUtilities", resourceCulture); } }
		internal static string ksVernWsChangedMsg { get { return ResourceManager.GetString("ksVernWsChangedMsg", resourceCulture); } }
		internal static string ksWhatItDoes { get { return ResourceManager.GetString("ksWhatItDoes", resourceCulture); } }
		internal static string ksWhenToUse { get { return ResourceManager.GetString("ksWhenToUse", resourceCulture); } }
		internal static string ksWsAlreadyExists { get { return ResourceManager.GetString("ksWsAlreadyExists", resourceCulture); } }
		internal static string ksWsDefineNew { get { return ResourceManager.GetString("ksWsDefineNew", resourceCulture); } }
		internal static string ksWsNew { get { return ResourceManager.GetString("ksWsNew", resourceCulture); } }
		internal static string ksWsNewFromExisting { get { return ResourceManager.GetString("ksWsNewFromExisting", resourceCulture); } }
		internal static string ksWsNoDictionaryMatches { get { return ResourceManager.GetString("ksWsNoDictionaryMatches", resourceCulture); } }
		internal static string ksWSPropEncodingConverter { get { return ResourceManager.GetString("ksWSPropEncodingConverter", resourceCulture); } }
		internal static string ksWSPropEthnologueEntryFor { get { return ResourceManager.GetString("ksWSPropEthnologueEntryFor", resourceCulture); } }
		internal static string ksWSPropGeneralWSname { get { return ResourceManager.GetString("ksWSPropGeneralWSname", resourceCulture); } }
		internal static string ksWSPropKeyboardInstruction { get { return ResourceManager.GetString("ksWSPropKeyboardInstruction", resourceCulture); } }
		internal static string ksWSPropKeyboardTest { get { return ResourceManager.GetString("ksWSPropKeyboardTest", resourceCulture); } }
		internal static string ksWSPropPUAChars { get { return ResourceManager.GetString("ksWSPropPUAChars", resourceCulture); } }
		internal static string ksWSPropPunctuation { get { return ResourceManager.GetString("ksWSPropPunctuation", resourceCulture); } }
		internal static string ksWSPropValidChars { get { return ResourceManager.GetString("ksWSPropValidChars", resourceCulture); } }
		internal static string PunctuationPatternsScanResultsNone { get { return ResourceManager.GetString("PunctuationPatternsScanResultsNone", resourceCulture); } }
		internal static string PunctuationPatternsScanResultsPlural { get { return ResourceManager.GetString("PunctuationPatternsScanResultsPlural", resourceCulture); } }
		internal static string PunctuationPatternsScanResultsSingular { get { return ResourceManager.GetString("PunctuationPatternsScanResultsSingular", resourceCulture); } }
	}
}
