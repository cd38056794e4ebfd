<?xml version="1.0" encoding="utf-8"?>
<!--
	The note editor, reverse: the editor's page (its body as XHTML) back to the CommentThread that
	CommentEditorForward.xslt showed. The thread's data comes from the "x_<name>" spans; the last
	comment's Contents from the edit region: paragraphs (p, div, or the runs of text between them and
	line breaks), strong/b as bold, em/i as italic, "language_<name>" spans as language. The edit
	region's language class gives the comment's Language.
-->
<xsl:stylesheet version="1.0"
	xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
	xmlns:extensions="urn:extensions"
	exclude-result-prefixes="extensions">

	<xsl:output method="xml" indent="no" omit-xml-declaration="yes" encoding="utf-8"/>

	<xsl:template match="/">
		<CommentThread>
			<xsl:apply-templates select="//*[starts-with(@class, 'x_')][not(ancestor::*[starts-with(@class, 'x_')])]"/>
		</CommentThread>
	</xsl:template>

	<xsl:template match="*[starts-with(@class, 'x_')]">
		<xsl:element name="{substring-after(@class, 'x_')}">
			<xsl:for-each select="comment()[starts-with(., 'a:')]">
				<xsl:attribute name="{substring-before(substring(., 3), ':')}">
					<xsl:value-of select="extensions:UnescapeComment(substring-after(substring(., 3), ':'))"/>
				</xsl:attribute>
			</xsl:for-each>
			<xsl:for-each select="../*[@id = 'editregion'][contains(@class, 'language_')]">
				<xsl:attribute name="Language">
					<xsl:value-of select="substring-before(concat(substring-after(@class, 'language_'), ' '), ' ')"/>
				</xsl:attribute>
			</xsl:for-each>
			<xsl:apply-templates select="*[starts-with(@class, 'x_')] | comment()[starts-with(., 't:')]"/>
			<xsl:for-each select="../*[@id = 'editregion']">
				<Contents>
					<xsl:call-template name="paragraphs"/>
				</Contents>
			</xsl:for-each>
		</xsl:element>
	</xsl:template>

	<xsl:template match="comment()">
		<xsl:value-of select="extensions:UnescapeComment(substring(., 3))"/>
	</xsl:template>

	<!-- the paragraphs of a block: its inner blocks, and each run of other nodes as a paragraph -->
	<xsl:template name="paragraphs">
		<xsl:for-each select="node()">
			<xsl:choose>
				<xsl:when test="self::p or self::div">
					<xsl:call-template name="paragraphs"/>
				</xsl:when>
				<xsl:when test="self::br"/>
				<xsl:when test="not(preceding-sibling::node()[1]) or preceding-sibling::node()[1][self::p or self::div or self::br]">
					<p><xsl:apply-templates select="." mode="run"/></p>
				</xsl:when>
			</xsl:choose>
		</xsl:for-each>
	</xsl:template>

	<xsl:template match="node()" mode="run">
		<xsl:apply-templates select="."/>
		<xsl:apply-templates select="following-sibling::node()[1][not(self::p or self::div or self::br)]" mode="run"/>
	</xsl:template>

	<xsl:template match="text()">
		<xsl:value-of select="translate(., '&#xA0;&#xFEFF;', ' ')"/>
	</xsl:template>

	<xsl:template match="strong | b">
		<bold><xsl:apply-templates/></bold>
	</xsl:template>

	<xsl:template match="em | i">
		<italic><xsl:apply-templates/></italic>
	</xsl:template>

	<xsl:template match="span[starts-with(@class, 'language_')]">
		<language name="{substring-after(@class, 'language_')}"><xsl:apply-templates/></language>
	</xsl:template>

	<!-- other markup keeps its text -->
	<xsl:template match="*">
		<xsl:apply-templates/>
	</xsl:template>
</xsl:stylesheet>
