namespace SOLTATRO.FieldWorks.XWorks.LexText {
    internal partial class HelpTopicPaths {
        
        internal static string khtpField_lexiconEdit_LexSense_PublishIn {
            get {
                return ResourceManager.GetString("khtpField-lexiconEdit-LexSense-PublishIn", resourceCulture);
            }
        }
        
        internal static string khtpField_lexiconEdit_LexSense_ReversalEntries {
            get {
                return ResourceManager.GetString("khtpField-lexiconEdit-LexSense-ReversalEntries", resourceCulture);
            }
        }
        
        internal static string khtpField_lexiconEdit_LexSense_Subentries {
            get {
                return ResourceManager.GetString("khtpField-lexiconEdit-LexSense-Subentries", resourceCulture);
            }
        }
        
        internal static string khtpField_lexiconEdit_LexSense_VariantFormEntries {
            get {
                return ResourceManager.GetString("khtpField-lexiconEdit-LexSense-VariantFormEntries", resourceCulture);
            }
        }
        
        internal static string khtpField_lexiconEdit_LexSense_VisibleComplexFormEntries {
            get {
                return ResourceManager.GetString("khtpField-lexiconEdit-LexSense-VisibleComplexFormEntries", resourceCulture);
            }
        }
        
        internal static string khtpField_lexiconEdit_MoAffixProcess_ {
            get {
                return ResourceManager.GetString("khtpField-lexiconEdit-MoAffixProcess-", resourceCulture);
            }
        }
        
        internal static string khtpField_lexiconEdit_MoAffixProcess_AffixProcessRule {
            get {
                return ResourceManager.GetString("khtpField-lexiconEdit-MoAffixProcess-AffixProcessRule", resourceCulture);
            }
        }
        
        internal static string khtpField_lexiconEdit_MoInflAffMsa_CategoryInfo {
            get {
                return ResourceManager.GetString("khtpField-lexiconEdit-MoInflAffMsa-CategoryInfo", resourceCulture);
            }
        }
        
        internal static string khtpField_lexiconEdit_MorphType {
            get {
                return ResourceManager.GetString("khtpField-lexiconEdit-MorphType", resourceCulture);
            }
        }
        
        internal static string khtpField_lexiconEdit_MoStemAllomorph_Form {
            get {
                return ResourceManager.GetString("khtpField-lexiconEdit-MoStemAllomorph-Form", resourceCulture);
            }
        }
        
        internal static string khtpField_lexiconEdit_MsEnvFeatures {
            get {
                return ResourceManager.GetString("khtpField-lexiconEdit-MsEnvFeatures", resourceCulture);
            }
        }
        
        internal static string khtpField_LexPronunciation_CVPattern {
            get {
                return ResourceManager.GetString("khtpField-LexPronunciation-CVPattern", resourceCulture);
            }
        }
        
        internal static string khtpField_LexPronunciation_Form {
            get {
                return ResourceManager.GetString("khtpField-LexPronunciation-Form", resourceCulture);
            }
        }
        
        internal static string khtpField_LexPronunciation_Location {
            get {
                return ResourceManager.GetString("khtpField-LexPronunciation-Location", resourceCulture);
            }
        }
        
        internal static string khtpField_LexPronunciation_Tone {
            get {
                return ResourceManager.GetString("khtpField-LexPronunciation-Tone", resourceCulture);
            }
        }
        
        internal static string khtpField_lexRefEdit_LexRefType_Abbreviation {
            get {
                return ResourceManager.GetString("khtpField-lexRefEdit-LexRefType-Abbreviation", resourceCulture);
            }
        }
        
        internal static string khtpField_lexRefEdit_LexRefType_Description {
            get {
                return ResourceManager.GetString("khtpField-lexRefEdit-LexRefType-Description", resourceCulture);
            }
        }
        
        internal static string khtpField_lexRefEdit_LexRefType_Discussion {
            get {
                return ResourceManager.GetString("khtpField-lexRefEdit-LexRefType-Discussion", resourceCulture);
            }
        }
        
        internal static string khtpField_lexRefEdit_LexRefType_MappingType {
            get {
                return ResourceManager.GetString("khtpField-lexRefEdit-LexRefType-MappingType", resourceCulture);
            }
        }
        
        internal static string khtpField_lexRefEdit_LexRefType_Name {
            get {
                return ResourceManager.GetString("khtpField-lexRefEdit-LexRefType-Name", resourceCulture);
            }
        }
        
        internal static string khtpField_lexRefEdit_LexRefType_ReverseAbbreviation {
            get {
                return ResourceManager.GetString("khtpField-lexRefEdit-LexRefType-ReverseAbbreviation", resourceCulture);
            }
        }
        
        internal static string khtpField_lexRefEdit_LexRefType_ReverseName {
            get {
                return ResourceManager.GetString("khtpField-lexRefEdit-LexRefType-ReverseName", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_AnthroCodes {
            get {
                return ResourceManager.GetString("khtpField-LexSense-AnthroCodes", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_AnthroNote {
            get {
                return ResourceManager.GetString("khtpField-LexSense-AnthroNote", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_Bibliography {
            get {
                return ResourceManager.GetString("khtpField-LexSense-Bibliography", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_Definition {
            get {
                return ResourceManager.GetString("khtpField-LexSense-Definition", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_DerivedComplexEntries {
            get {
                return ResourceManager.GetString("khtpField-LexSense-DerivedComplexEntries", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_DiscourseNote {
            get {
                return ResourceManager.GetString("khtpField-LexSense-DiscourseNote", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_DomainTypes {
            get {
                return ResourceManager.GetString("khtpField-LexSense-DomainTypes", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_EncyclopedicInfo {
            get {
                return ResourceManager.GetString("khtpField-LexSense-EncyclopedicInfo", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_Examples {
            get {
                return ResourceManager.GetString("khtpField-LexSense-Examples", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_Exemplar {
            get {
                return ResourceManager.GetString("khtpField-LexSense-Exemplar", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_GeneralNote {
            get {
                return ResourceManager.GetString("khtpField-LexSense-GeneralNote", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_Gloss {
            get {
                return ResourceManager.GetString("khtpField-LexSense-Gloss", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_GrammarNote {
            get {
                return ResourceManager.GetString("khtpField-LexSense-GrammarNote", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_ImportResidue {
            get {
                return ResourceManager.GetString("khtpField-LexSense-ImportResidue", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_MorphoSyntaxAnalysis {
            get {
                return ResourceManager.GetString("khtpField-LexSense-MorphoSyntaxAnalysis", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_PhonologyNote {
            get {
                return ResourceManager.GetString("khtpField-LexSense-PhonologyNote", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_Restrictions {
            get {
                return ResourceManager.GetString("khtpField-LexSense-Restrictions", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_ScientificName {
            get {
                return ResourceManager.GetString("khtpField-LexSense-ScientificName", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_SemanticDomains {
            get {
                return ResourceManager.GetString("khtpField-LexSense-SemanticDomains", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_SemanticsNote {
            get {
                return ResourceManager.GetString("khtpField-LexSense-SemanticsNote", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_SenseType {
            get {
                return ResourceManager.GetString("khtpField-LexSense-SenseType", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_SocioLinguisticsNote {
            get {
                return ResourceManager.GetString("khtpField-LexSense-SocioLinguisticsNote", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_Source {
            get {
                return ResourceManager.GetString("khtpField-LexSense-Source", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_Status {
            get {
                return ResourceManager.GetString("khtpField-LexSense-Status", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_UsageTypes {
            get {
                return ResourceManager.GetString("khtpField-LexSense-UsageTypes", resourceCulture);
            }
        }
        
        internal static string khtpField_LexSense_VariantEntries {
            get {
                return ResourceManager.GetString("khtpField-LexSense-VariantEntries", resourceCulture);
            }
        }
        
        internal static string khtpField_Locations {
            get {
                return ResourceManager.GetString("khtpField-Locations", resourceCulture);
            }
        }
        
        internal static string khtpField_locationsEdit_CmLocation_ {
            get {
                return ResourceManager.GetString("khtpField-locationsEdit-CmLocation-", resourceCulture);
            }
        }
        
        internal static string khtpField_locationsEdit_CmLocation_Abbreviation {
            get {
                return ResourceManager.GetString("khtpField-locationsEdit-CmLocation-Abbreviation", resourceCulture);
            }
        }
        
        internal static string khtpField_locationsEdit_CmLocation_Alias {
            get {
                return ResourceManager.GetString("khtpField-locationsEdit-CmLocation-Alias", resourceCulture);
            }
        }
        
        internal static string khtpField_locationsEdit_CmLocation_Confidence {
            get {
                return ResourceManager.GetString("khtpField-locationsEdit-CmLocation-Confidence", resourceCulture);
            }
        }
        
        internal static string khtpField_locationsEdit_CmLocation_Description {
            get {
                return ResourceManager.GetString("khtpField-locationsEdit-CmLocation-Description", resourceCulture);
            }
        }
        
        internal static string khtpField_locationsEdit_CmLocation_Discussion {
            get {
                return ResourceManager.GetString("khtpField-locationsEdit-CmLocation-Discussion", resourceCulture);
            }
        }
        
        internal static string khtpField_locationsEdit_CmLocation_Name {
            get {
                return ResourceManager.GetString("khtpField-locationsEdit-CmLocation-Name", resourceCulture);
            }
        }
        
        internal static string khtpField_locationsEdit_CmLocation_Researchers {
            get {
                return ResourceManager.GetString("khtpField-locationsEdit-CmLocation-Researchers", resourceCulture);
            }
        }
        
        internal static string khtpField_locationsEdit_CmLocation_Restrictions {
            get {
                return ResourceManager.GetString("khtpField-locationsEdit-CmLocation-Restrictions", resourceCulture);
            }
        }
        
        internal static string khtpField_locationsEdit_CmLocation_Subitems {
            get {
                return ResourceManager.GetString("khtpField-locationsEdit-CmLocation-Subitems", resourceCulture);
            }
        }
        
        internal static string khtpField_minorEntryConditionEdit_CmPossibility_Abbreviation {
            get {
                return ResourceManager.GetString("khtpField-minorEntryConditionEdit-CmPossibility-Abbreviation", resourceCulture);
            }
        }
        
        internal static string khtpField_minorEntryConditionEdit_CmPossibility_Confidence {
            get {
                return ResourceManager.GetString("khtpField-minorEntryConditionEdit-CmPossibility-Confidence", resourceCulture);
            }
        }
        
        internal static string khtpField_minorEntryConditionEdit_CmPossibility_Description {
            get {
                return ResourceManager.GetString("khtpField-minorEntryConditionEdit-CmPossibility-Description", resourceCulture);
            }
        }
        
        internal static string khtpField_minorEntryConditionEdit_CmPossibility_Discussion {
            get {
                return ResourceManager.GetString("khtpField-minorEntryConditionEdit-CmPossibility-Discussion", resourceCulture);
            }
        }
        
        internal static string khtpField_minorEntryConditionEdit_CmPossibility_Name {
            get {
                return ResourceManager.GetString("khtpField-minorEntryConditionEdit-CmPossibility-Name", resourceCulture);
            }
        }
        
        internal static string khtpField_minorEntryConditionEdit_CmPossibility_Researchers {
            get {
                return ResourceManager.GetString("khtpField-minorEntryConditionEdit-CmPossibility-Researchers", resourceCulture);
            }
        }
        
        internal static string khtpField_minorEntryConditionEdit_CmPossibility_Restrictions {
            get {
                return ResourceManager.GetString("khtpField-minorEntryConditionEdit-CmPossibility-Restrictions", resourceCulture);
            }
        }
        
        internal static string khtpField_minorEntryConditionEdit_CmPossibility_Status {
            get {
                return ResourceManager.GetString("khtpField-minorEntryConditionEdit-CmPossibility-Status", resourceCulture);
            }
        }
        
        internal static string khtpField_MoAdhocProhibGr_ {
            get {
                return ResourceManager.GetString("khtpField-MoAdhocProhibGr-", resourceCulture);
            }
        }
        
        internal static string khtpField_MoAdhocProhibGr_Description {
            get {
                return ResourceManager.GetString("khtpField-MoAdhocProhibGr-Description", resourceCulture);
            }
        }
        
        internal static string khtpField_MoAdhocProhibGr_MembersSection {
            get {
                return ResourceManager.GetString("khtpField-MoAdhocProhibGr-MembersSection", resourceCulture);
            }
        }
        
        internal static string khtpField_MoAdhocProhibGr_Name {
            get {
                return ResourceManager.GetString("khtpField-MoAdhocProhibGr-Name", resourceCulture);
            }
        }
        
        internal static string khtpField_MoAdhocProhibGr_NestedGroupName {
            get {
                return ResourceManager.GetString("khtpField-MoAdhocProhibGr-NestedGroupName", resourceCulture);
            }
        }
        
        internal static string khtpField_MoAdhocProhibGr_NestedMembersSection {
            get {
                return ResourceManager.GetString("khtpField-MoAdhocProhibGr-NestedMembersSection", resourceCulture);
            }
        }
        
        internal static string khtpField_MoAffixAllomorph_Form {
            get {
                return ResourceManager.GetString("khtpField-MoAffixAllomorph-Form", resourceCulture);
            }
        }
        
        internal static string khtpField_MoAffixAllomorph_InflectionClasses {
            get {
                return ResourceManager.GetString("khtpField-MoAffixAllomorph-InflectionClasses", resourceCulture);
            }
        }
        
        internal static string khtpField_MoAffixAllomorph_IsAbstract {
            get {
                return ResourceManager.GetString("khtpField-MoAffixAllomorph-IsAbstract", resourceCulture);
            }
        }
        
        internal static string khtpField_MoAffixAllomorph_MorphType {
            get {
                return ResourceManager.GetString("khtpField-MoAffixAllomorph-MorphType", resourceCulture);
            }
        }
        
        internal static string khtpField_MoAffixAllomorph_MsEnvFeatures {
            get {
                return ResourceManager.GetString("khtpField-MoAffixAllomorph-MsEnvFeatures", resourceCulture);
            }
        }
        
        internal static string khtpField_MoAffixAllomorph_PhoneEnv {
            get {
                return ResourceManager.GetString("khtpField-MoAffixAllomorph-PhoneEnv", resourceCulture);
            }
        }
        
        internal static string khtpField_MoAffixAllomorph_Position {
            get {
                return ResourceManager.GetString("khtpField-MoAffixAllomorph-Position", resourceCulture);
            }
        }
        
        internal static string khtpField_MoAffixProcess_Form {
            get {
                return ResourceManager.GetString("khtpField-MoAffixProcess-Form", resourceCulture);
            }
        }
        
        internal static string khtpField_MoAlloAdhocProhib_ {
            get {
                return ResourceManager.GetString("khtpField-MoAlloAdhocProhib-", resourceCulture);
            }
        }
        
        internal static string khtpField_MoAlloAdhocProhib_Adjacency {
            get {
                return ResourceManager.GetString("khtpField-MoAlloAdhocProhib-Adjacency", resourceCulture);
            }
        }
        
        internal static string khtpField_MoAlloAdhocProhib_FirstAllomorph {
            get {
                return ResourceManager.GetString("khtpField-MoAlloAdhocProhib-FirstAllomorph", resourceCulture);
            }
        }
        
        internal static string khtpField_MoAlloAdhocProhib_RestOfAllos {
            get {
                return ResourceManager.GetString("khtpField-MoAlloAdhocProhib-RestOfAllos", resourceCulture);
            }
        }
        
        internal static string khtpField_MoCompound_LeftMember {
            get {
                return ResourceManager.GetString("khtpField-MoCompound-LeftMember", resourceCulture);
            }
        }
        
        internal static string khtpField_MoCompound_OverrideHead {
            get {
                return ResourceManager.GetString("khtpField-MoCompound-OverrideHead", resourceCulture);
            }
        }
        
        internal static string khtpField_MoCompound_RightMember {
            get {
                return ResourceManager.GetString("khtpField-MoCompound-RightMember", resourceCulture);
            }
        }
        
        internal static string khtpField_MoDerivAffMsa_ {
            get {
                return ResourceManager.GetString("khtpField-MoDerivAffMsa-", resourceCulture);
            }
        }
        
        internal static string khtpField_MoDerivAffMsa_FromInflectionClass {
            get {
                return ResourceManager.GetString("khtpField-MoDerivAffMsa-FromInflectionClass", resourceCulture);
            }
        }
        
        internal static string khtpField_MoDerivAffMsa_FromMsFeatures {
            get {
                return ResourceManager.GetString("khtpField-MoDerivAffMsa-FromMsFeatures", resourceCulture);
            }
        }
        
        internal static string khtpField_MoDerivAffMsa_FromProdRestrict {
            get {
                return ResourceManager.GetString("khtpField-MoDerivAffMsa-FromProdRestrict", resourceCulture);
            }
        }
        
        internal static string khtpField_MoDerivAffMsa_FromStemName {
            get {
                return ResourceManager.GetString("khtpField-MoDerivAffMsa-FromStemName", resourceCulture);
            }
        }
        
        internal static string khtpField_MoDerivAffMsa_ToInflectionClass {
            get {
                return ResourceManager.GetString("khtpField-MoDerivAffMsa-ToInflectionClass", resourceCulture);
            }
        }
        
        internal static string khtpField_MoDerivAffMsa_ToMsFeatures {
            get {
                return ResourceManager.GetString("khtpField-MoDerivAffMsa-ToMsFeatures", resourceCulture);
            }
        }
        
        internal static string khtpField_MoDerivAffMsa_ToProdRestrict {
            get {
                return ResourceManager.GetString("khtpField-MoDerivAffMsa-ToProdRestrict", resourceCulture);
            }
        }
        
        internal static string khtpField_MoInflAffixSlot_ {
            get {
                return ResourceManager.GetString("khtpField-MoInflAffixSlot-", resourceCulture);
            }
        }
        
        internal static string khtpField_MoInflAffixSlot_Description {
            get {
                return ResourceManager.GetString("khtpField-MoInflAffixSlot-Description", resourceCulture);
            }
        }
        
        internal static string khtpField_MoInflAffixSlot_Name {
            get {
                return ResourceManager.GetString("khtpField-MoInflAffixSlot-Name", resourceCulture);
            }
        }
        
        internal static string khtpField_MoInflAffixSlot_Optional {
            get {
                return ResourceManager.GetString("khtpField-MoInflAffixSlot-Optional", resourceCulture);
            }
        }
        
        internal static string khtpField_MoInflAffixTemplate_ {
            get {
                return ResourceManager.GetString("khtpField-MoInflAffixTemplate-", resourceCulture);
            }
        }
        
        internal static string khtpField_MoInflAffixTemplate_Description {
            get {
                return ResourceManager.GetString("khtpField-MoInflAffixTemplate-Description", resourceCulture);
            }
        }
        
        internal static string khtpField_MoInflAffixTemplate_Final {
            get {
                return ResourceManager.GetString("khtpField-MoInflAffixTemplate-Final", resourceCulture);
            }
        }
        
        internal static string khtpField_MoInflAffixTemplate_Name {
            get {
                return ResourceManager.GetString("khtpField-MoInflAffixTemplate-Name", resourceCulture);
            }
        }
        
        internal static string khtpField_MoInflAffixTemplate_Note {
            get {
                return ResourceManager.GetString("khtpField-MoInflAffixTemplate-Note", resourceCulture);
            }
        }
        
        internal static string khtpField_MoInflAffixTemplate_Table {
            get {
                return ResourceManager.GetString("khtpField-MoInflAffixTemplate-Table", resourceCulture);
            }
        }
        
        internal static string khtpField_MoInflAffMsa_ {
            get {
                return ResourceManager.GetString("khtpField-MoInflAffMsa-", resourceCulture);
            }
        }
        
        internal static string khtpField_MoInflAffMsa_FromProdRestrict {
            get {
                return ResourceManager.GetString("khtpField-MoInflAffMsa-FromProdRestrict", resourceCulture);
            }
        }
        
        internal static string khtpField_MoInflAffMsa_FromStemName {
            get {
                return ResourceManager.GetString("khtpField-MoInflAffMsa-FromStemName", resourceCulture);
            }
        }
        
        internal static string khtpField_MoInflAffMsa_InflFeats {
            get {
                return ResourceManager.GetString("khtpField-MoInflAffMsa-InflFeats", resourceCulture);
            }
        }
        
        internal static string khtpField_MoInflAffMsa_Slots {
            get {
                return ResourceManager.GetString("khtpField-MoInflAffMsa-Slots", resourceCulture);
            }
        }
        
        internal static string khtpField_MoInflClass_ {
            get {
                return ResourceManager.GetString("khtpField-MoInflClass-", resourceCulture);
            }
        }
        
        internal static string khtpField_MoInflClass_Abbreviation {
            get {
                return ResourceManager.GetString("khtpField-MoInflClass-Abbreviation", resourceCulture);
            }
        }
        
        internal static string khtpField_MoInflClass_Description {
            get {
                return ResourceManager.GetString("khtpField-MoInflClass-Description", resourceCulture);
            }
        }
        
        internal static string khtpField_MoInflClass_InflectionClassInfo {
            get {
                return ResourceManager.GetString("khtpField-MoInflClass-InflectionClassInfo", resourceCulture);
            }
        }
        
        internal static string khtpField_MoInflClass_Name {
            get {
                return ResourceManager.GetString("khtpField-MoInflClass-Name", resourceCulture);
            }
        }
        
        internal static string khtpField_MoInflClass_Subclasses {
            get {
                return ResourceManager.GetString("khtpField-MoInflClass-Subclasses", resourceCulture);
            }
        }
        
        internal static string khtpField_MoMorphAdhocProhib_ {
            get {
                return ResourceManager.GetString("khtpField-MoMorphAdhocProhib-", resourceCulture);
            }
        }
        
        internal static string khtpField_MoMorphAdhocProhib_Adjacency {
            get {
                return ResourceManager.GetString("khtpField-MoMorphAdhocProhib-Adjacency", resourceCulture);
            }
        }
        
        internal static string khtpField_MoMorphAdhocProhib_FirstMorpheme {
            get {
                return ResourceManager.GetString("khtpField-MoMorphAdhocProhib-FirstMorpheme", resourceCulture);
            }
        }
        
        internal static string khtpField_MoMorphAdhocProhib_RestOfMorphs {
            get {
                return ResourceManager.GetString("khtpField-MoMorphAdhocProhib-RestOfMorphs", resourceCulture);
            }
        }
        
        internal static string khtpField_morphTypeEdit_MoMorphType_Abbreviation {
            get {
                return ResourceManager.GetString("khtpField-morphTypeEdit-MoMorphType-Abbreviation", resourceCulture);
            }
        }
        
        internal static string khtpField_morphTypeEdit_MoMorphType_Description {
            get {
                return ResourceManager.GetString("khtpField-morphTypeEdit-MoMorphType-Description", resourceCulture);
            }
        }
        
        internal static string khtpField_morphTypeEdit_MoMorphType_Discussion {
            get {
                return ResourceManager.GetString("khtpField-morphTypeEdit-MoMorphType-Discussion", resourceCulture);
            }
        }
        
        internal static string khtpField_morphTypeEdit_MoMorphType_Name {
            get {
                return ResourceManager.GetString("khtpField-morphTypeEdit-MoMorphType-Name", resourceCulture);
            }
        }
        
        internal static string khtpField_morphTypeEdit_MoMorphType_Postfix {
            get {
                return ResourceManager.GetString("khtpField-morphTypeEdit-MoMorphType-Postfix", resourceCulture);
            }
        }
        
        internal static string khtpField_morphTypeEdit_MoMorphType_Prefix {
            get {
                return ResourceManager.GetString("khtpField-morphTypeEdit-MoMorphType-Prefix", resourceCulture);
            }
        }
        
        internal static string khtpField_morphTypeEdit_MoMorphType_SecondaryOrder {
            get {
                return ResourceManager.GetString("khtpField-morphTypeEdit-MoMorphType-SecondaryOrder", resourceCulture);
            }
        }
        
        internal static string khtpField_MoStemAllomorph_IsAbstract {
            get {
                return ResourceManager.GetString("khtpField-MoStemAllomorph-IsAbstract", resourceCulture);
            }
        }
        
        internal static string khtpField_MoStemAllomorph_MorphType {
            get {
                return ResourceManager.GetString("khtpField-MoStemAllomorph-MorphType", resourceCulture);
            }
        }
        
        internal static string khtpField_MoStemAllomorph_PhoneEnv {
            get {
                return ResourceManager.GetString("khtpField-MoStemAllomorph-PhoneEnv", resourceCulture);
            }
        }
        
        internal static string khtpField_MoStemAllomorph_StemName {
            get {
                return ResourceManager.GetString("khtpField-MoStemAllomorph-StemName", resourceCulture);
            }
        }
        
        internal static string khtpField_MoStemMsa_ {
            get {
                return ResourceManager.GetString("khtpField-MoStemMsa-", resourceCulture);
            }
        }
        
        internal static string khtpField_MoStemMsa_FromPartsOfSpeech {
            get {
                return ResourceManager.GetString("khtpField-MoStemMsa-FromPartsOfSpeech", resourceCulture);
            }
        }
        
        internal static string khtpField_MoStemMsa_FromStemName {
            get {
                return ResourceManager.GetString("khtpField-MoStemMsa-FromStemName", resourceCulture);
            }
        }
        
        internal static string khtpField_MoStemMsa_InflectionClass {
            get {
                return ResourceManager.GetString("khtpField-MoStemMsa-InflectionClass", resourceCulture);
            }
        }
        
        internal static string khtpField_MoStemMsa_MsFeatures {
            get {
                return ResourceManager.GetString("khtpField-MoStemMsa-MsFeatures", resourceCulture);
            }
        }
        
        internal static string khtpField_MoStemMsa_ProdRestrict {
            get {
                return ResourceManager.GetString("khtpField-MoStemMsa-ProdRestrict", resourceCulture);
            }
        }
        
        internal static string khtpField_MoStemName_Abbreviation {
            get {
                return ResourceManager.GetString("khtpField-MoStemName-Abbreviation", resourceCulture);
            }
        }
        
        internal static string khtpField_MoStemName_Description {
            get {
                return ResourceManager.GetString("khtpField-MoStemName-Description", resourceCulture);
            }
        }
        
        internal static string khtpField_MoStemName_Name {
            get {
                return ResourceManager.GetString("khtpField-MoStemName-Name", resourceCulture);
            }
        }
        
        internal static string khtpField_notebookEdit_CustomSlice_RnGenericRec_Participants {
            get {
                return ResourceManager.GetString("khtpField-notebookEdit-CustomSlice-RnGenericRec-Participants", resourceCulture);
            }
        }
        
        internal static string khtpField_notebookEdit_InterlinearEdit_RnGenericRec_Participants {
            get {
                return ResourceManager.GetString("khtpField-notebookEdit-InterlinearEdit-RnGenericRec-Participants", resourceCulture);
            }
        }
        
        internal static string khtpField_notebookEdit_RnGenericRec_AnthroCodes {
            get {
                return ResourceManager.GetString("khtpField-notebookEdit-RnGenericRec-AnthroCodes", resourceCulture);
            }
        }
        
        internal static string khtpField_notebookEdit_RnGenericRec_Conclusions {
            get {
                return ResourceManager.GetString("khtpField-notebookEdit-RnGenericRec-Conclusions", resourceCulture);
            }
        }
        
        internal static string khtpField_notebookEdit_RnGenericRec_Confidence {
            get {
                return ResourceManager.GetString("khtpField-notebookEdit-RnGenericRec-Confidence", resourceCulture);
            }
        }
        
        internal static string khtpField_notebookEdit_RnGenericRec_CounterEvidence {
            get {
                return ResourceManager.GetString("khtpField-notebookEdit-RnGenericRec-CounterEvidence", resourceCulture);
            }
        }
        
        internal static string khtpField_notebookEdit_RnGenericRec_DateCreated {
            get {
                return ResourceManager.GetString("khtpField-notebookEdit-RnGenericRec-DateCreated", resourceCulture);
            }
        }
        
        internal static string khtpField_notebookEdit_RnGenericRec_DateModified {
            get {
                return ResourceManager.GetString("khtpField-notebookEdit-RnGenericRec-DateModified", resourceCulture);
            }
        }
        
        internal static string khtpField_notebookEdit_RnGenericRec_DateOfEvent {
            get {
                return ResourceManager.GetString("khtpField-notebookEdit-RnGenericRec-DateOfEvent", resourceCulture);
            }
        }
        
        internal static string khtpField_notebookEdit_RnGenericRec_Description {
            get {
                return ResourceManager.GetString("khtpField-notebookEdit-RnGenericRec-Description", resourceCulture);
            }
        }
        
        internal static string khtpField_notebookEdit_RnGenericRec_Discussion {
            get {
                return ResourceManager.GetString("khtpField-notebookEdit-RnGenericRec-Discussion", resourceCulture);
            }
        }
        
        internal static string khtpField_notebookEdit_RnGenericRec_ExternalMaterials {
            get {
                return ResourceManager.GetString("khtpField-notebookEdit-RnGenericRec-ExternalMaterials", resourceCulture);
            }
        }
        
        internal static string khtpField_notebookEdit_RnGenericRec_FurtherQuestions {
            get {
                return ResourceManager.GetString("khtpField-notebookEdit-RnGenericRec-FurtherQuestions", resourceCulture);
            }
        }
        
        internal static string khtpField_notebookEdit_RnGenericRec_Hypothesis {
            get {
                return ResourceManager.GetString("khtpField-notebookEdit-RnGenericRec-Hypothesis", resourceCulture);
            }
        }
        
        internal static string khtpField_notebookEdit_RnGenericRec_Locations {
            get {
                return ResourceManager.GetString("khtpField-notebookEdit-RnGenericRec-Locations", resourceCulture);
            }
        }
        
        internal static string khtpField_notebookEdit_RnGenericRec_PersonalNotes {
            get {
                return ResourceManager.GetString("khtpField-notebookEdit-RnGenericRec-PersonalNotes", resourceCulture);
            }
        }
        
        internal static string khtpField_notebookEdit_RnGenericRec_Researchers {
            get {
                return ResourceManager.GetString("khtpField-notebookEdit-RnGenericRec-Researchers", resourceCulture);
            }
        }
        
        internal static string khtpField_notebookEdit_RnGenericRec_ResearchPlan {
            get {
                return ResourceManager.GetString("khtpField-notebookEdit-RnGenericRec-ResearchPlan", resourceCulture);
            }
        }
        
        internal static string khtpField_notebookEdit_RnGenericRec_Restrictions {
            get {
                return ResourceManager.GetString("khtpField-notebookEdit-RnGenericRec-Restrictions", resourceCulture);
            }
        }
        
        internal static string khtpField_notebookEdit_RnGenericRec_SeeAlso {
            get {
                return ResourceManager.GetString("khtpField-notebookEdit-RnGenericRec-SeeAlso", resourceCulture);
            }
        }
        
        internal static string khtpField_notebookEdit_RnGenericRec_Sources {
            get {
                return ResourceManager.GetString("khtpField-notebookEdit-RnGenericRec-Sources", resourceCulture);
            }
        }
    }
}
