<?xml version="1.0" encoding="utf-8"?>
<!--
	The Preview view, forward only (it cannot be edited): the text as in the Standard view, with
	each figure shown as its picture and caption.
-->
<xsl:stylesheet version="1.0"
	xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
	xmlns:usfm="urn:usfmextensions"
	exclude-result-prefixes="usfm">

	<xsl:import href="view:Standard.xslt"/>

	<xsl:output method="html" indent="no" encoding="utf-8"/>

	<xsl:param name="scrTextName"/>

	<xsl:template match="figure" mode="formatted">
		<span class="usfm_{@style} usfmclosed figure exclude" contenteditable="false">
			<xsl:call-template name="usfmComment">
				<xsl:with-param name="usfm">
					<xsl:call-template name="figureFields"/>
				</xsl:with-param>
			</xsl:call-template>
			<img class="picture" src="{usfm:FindScaledFigurePath($scrTextName, @file)}" alt="{@file}"/>
			<span class="figlink"><xsl:comment>link:fig:<xsl:value-of select="@file"/></xsl:comment><xsl:value-of select="."/></span>
		</span>
	</xsl:template>
</xsl:stylesheet>
