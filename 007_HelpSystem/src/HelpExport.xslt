<?xml version="1.0" encoding="utf-8"?>
<!-- The help topics (HelpItems) as one page to print or keep (HelpManager.HelpXmlToExportHtml):
     each topic's question as a heading (its id the topic's TranslationLink, which links to it
     point at) followed by its answer; a tip's explanation is the title of its word. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
	xmlns:extensions="urn:extensions" exclude-result-prefixes="extensions">
	<xsl:output method="html" encoding="utf-8"/>
	<xsl:param name="DataUrlBase"/>
	<xsl:param name="RightToLeft" select="false()"/>

	<xsl:template match="/HelpItems">
		<html>
			<head>
				<title><xsl:value-of select="extensions:Localize('Help')"/></title>
				<style type="text/css">
					body { font-family: sans-serif; font-size: 10pt; }
					.guidestep { background: #8080ff; color: white; font-weight: bold; padding: 0 3px; }
					.error { color: red; }
				</style>
			</head>
			<body>
				<xsl:if test="$RightToLeft"><xsl:attribute name="dir">rtl</xsl:attribute></xsl:if>
				<xsl:for-each select="HelpItem">
					<h2 id="{TranslationLink}"><xsl:value-of select="Question"/></h2>
					<div><xsl:apply-templates select="Answer/node()"/></div>
				</xsl:for-each>
			</body>
		</html>
	</xsl:template>

	<xsl:template match="link">
		<a href="#{@id}"><xsl:value-of select="extensions:LinkText(@id)"/></a>
	</xsl:template>

	<xsl:template match="search">
		<i><xsl:value-of select="."/></i>
	</xsl:template>

	<xsl:template match="tip">
		<span title="{@title}"><u><xsl:value-of select="."/></u></span>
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

	<xsl:template match="*">
		<xsl:copy><xsl:copy-of select="@*"/><xsl:apply-templates/></xsl:copy>
	</xsl:template>
</xsl:stylesheet>
