<?xml version="1.0" encoding="utf-8"?>
<!-- The help browser's page (HelpManager.HelpXmlToBrowserHtml): the topics of a search
     (HelpItems) or one answer alone (a guide's Answer). A topic is a div whose id is its Id and
     whose class, "collapsed" or "expanded", its question's showhide: link toggles. Links to other
     topics are link:<TranslationLink>/<parent's TranslationLink>, search links
     search:<parent's TranslationLink>/<escaped text>; with CanEdit a topic has edit:, delete: and
     translation links (createtrans: for a topic shown in the fallback language, edittrans: for a
     translation of a fallback-language topic). A tip's word is the link tiplink_N that shows the box tooltip_N. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
	xmlns:extensions="urn:extensions" exclude-result-prefixes="extensions">
	<xsl:output method="html" encoding="utf-8"/>
	<xsl:param name="DataUrlBase"/>
	<xsl:param name="InitialSelection"/>
	<xsl:param name="CanEdit" select="false()"/>
	<xsl:param name="Language"/>
	<xsl:param name="RightToLeft" select="false()"/>

	<xsl:template match="/">
		<html>
			<head>
				<style type="text/css">
					body { font-family: sans-serif; font-size: 10pt; }
					.question { font-weight: bold; margin-top: 6px; }
					.collapsed .answer { display: none; }
					.answer { margin: 4px 0 8px 12px; }
					.tools a { font-size: 8pt; margin-right: 8px; }
					.tooltip { position: absolute; visibility: hidden; background: #ffffe0; border: 1px solid gray; padding: 2px; }
					.guidestep { background: #8080ff; color: white; font-weight: bold; padding: 0 3px; }
					.error { color: red; }
				</style>
			</head>
			<body>
				<xsl:if test="$RightToLeft"><xsl:attribute name="dir">rtl</xsl:attribute></xsl:if>
				<xsl:apply-templates/>
			</body>
		</html>
	</xsl:template>

	<xsl:template match="HelpItems">
		<xsl:if test="not(HelpItem)">
			<p><xsl:value-of select="extensions:Localize('No help topics found.')"/></p>
		</xsl:if>
		<xsl:apply-templates select="HelpItem"/>
	</xsl:template>

	<xsl:template match="HelpItem">
		<div id="{Id}" class="collapsed">
			<xsl:if test="Id = $InitialSelection or count(../HelpItem) = 1"><xsl:attribute name="class">expanded</xsl:attribute></xsl:if>
			<div class="question"><a href="showhide:{Id}"><xsl:value-of select="Question"/></a></div>
			<div class="answer">
				<xsl:apply-templates select="Answer"/>
				<xsl:if test="$CanEdit">
					<div class="tools">
						<a href="edit:{Id}"><xsl:value-of select="extensions:Localize('Edit')"/></a><xsl:text> </xsl:text>
						<a href="delete:{Id}"><xsl:value-of select="extensions:Localize('Delete')"/></a><xsl:text> </xsl:text>
						<xsl:if test="Language != $Language">
							<a href="createtrans:{Id}"><xsl:value-of select="extensions:Localize('Translate')"/></a>
						</xsl:if>
						<xsl:if test="Language = $Language and Fallback != ''">
							<a href="edittrans:{Id}"><xsl:value-of select="extensions:Localize('Edit Translation')"/></a>
						</xsl:if>
					</div>
				</xsl:if>
			</div>
		</div>
	</xsl:template>

	<xsl:template match="Answer">
		<div><xsl:apply-templates/></div>
	</xsl:template>

	<!-- The TranslationLink of the topic an answer belongs to; a guide's answer has none, and its
	     links name the linked topic in both places. -->
	<xsl:template match="link">
		<xsl:variable name="parent" select="ancestor::HelpItem/TranslationLink"/>
		<a href="link:{@id}/{$parent}{@id[not($parent)]}"><xsl:value-of select="extensions:LinkText(@id)"/></a>
	</xsl:template>

	<xsl:template match="search">
		<xsl:variable name="parent" select="ancestor::HelpItem/TranslationLink"/>
		<a href="search:{$parent}/{extensions:EscapeDataString(.)}"><xsl:value-of select="."/></a>
	</xsl:template>

	<xsl:template match="tip">
		<xsl:variable name="n" select="generate-id()"/>
		<a id="tiplink_{$n}" href="http://somehost/showtip?{$n}"><xsl:value-of select="."/></a>
		<span id="tooltip_{$n}" class="tooltip"><a href="http://somehost/hidetip?{$n}"><xsl:value-of select="@title"/></a></span>
	</xsl:template>

	<xsl:template match="image">
		<img src="{$DataUrlBase}/HelpSystemImages/{@src}"/>
	</xsl:template>

	<xsl:template match="guidestep">
		<span class="guidestep"><xsl:value-of select="@label"/></span>
	</xsl:template>

	<xsl:template match="error">
		<div class="error"><xsl:value-of select="."/></div>
	</xsl:template>

	<!-- Everything else (b, i, p, ul, ol, li and HTML typed in the wiki) is shown as it is. -->
	<xsl:template match="*">
		<xsl:copy><xsl:copy-of select="@*"/><xsl:apply-templates/></xsl:copy>
	</xsl:template>
</xsl:stylesheet>
