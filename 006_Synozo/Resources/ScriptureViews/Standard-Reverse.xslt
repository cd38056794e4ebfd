<?xml version="1.0" encoding="utf-8"?>
<!--
	The reverse of the Standard view and of the notes views: the editor's page (its body as XHTML)
	back to USFM, read by the same rules as UsfmHtmlUtilities.GetUsfmAfter (see Standard.xslt).
	The caller turns no-break spaces into spaces and normalizes the USFM afterwards, so a space
	written where one is already is harmless.
-->
<xsl:stylesheet version="1.0"
	xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
	xmlns:extensions="urn:extensions"
	exclude-result-prefixes="extensions">

	<xsl:output method="text" encoding="utf-8"/>

	<!-- the padding no-break spaces of an editable note: one before its text, five in an empty one -->
	<xsl:variable name="nbsp" select="'&#160;'"/>
	<xsl:variable name="padding" select="'&#160;&#160;&#160;&#160;&#160;'"/>

	<xsl:template match="*">
		<xsl:if test="(local-name() = 'div' or local-name() = 'tr') and
				not((ancestor-or-self::*[contains(@class, 'exclude') or contains(@class, 'include')])[last()][contains(@class, 'exclude')]) and
				not((../ancestor-or-self::*[contains(@class, 'exclude') or contains(@class, 'include')])[last()][contains(@class, 'exclude')])">
			<xsl:text> </xsl:text>
		</xsl:if>
		<xsl:variable name="marker">
			<xsl:if test="contains(@class, 'nested')">+</xsl:if>
			<xsl:value-of select="substring-before(substring-after(concat(' ', normalize-space(@class), ' '), ' usfm_'), ' ')"/>
		</xsl:variable>
		<xsl:if test="contains(@class, 'usfmopen') or contains(@class, 'usfmclosed')">
			<xsl:value-of select="concat('\', $marker, ' ')"/>
		</xsl:if>
		<xsl:apply-templates/>
		<xsl:if test="contains(@class, 'usfmclosed')">
			<xsl:value-of select="concat('\', $marker, '*')"/>
		</xsl:if>
	</xsl:template>

	<xsl:template match="br">
		<xsl:if test="not((ancestor-or-self::*[contains(@class, 'exclude') or contains(@class, 'include')])[last()][contains(@class, 'exclude')])">
			<xsl:text> </xsl:text>
		</xsl:if>
	</xsl:template>

	<xsl:template match="text()">
		<xsl:choose>
			<!-- the start of an editable note's text -->
			<xsl:when test="../@class = 'editabletext' and not(preceding-sibling::node()) and starts-with(., $nbsp)">
				<xsl:variable name="length" select="string-length(.)"/>
				<xsl:choose>
					<xsl:when test="$length &gt; 5 and substring(., $length - 4) = $padding">
						<xsl:value-of select="substring(., 2, $length - 6)"/>
					</xsl:when>
					<xsl:otherwise>
						<xsl:value-of select="substring(., 2)"/>
					</xsl:otherwise>
				</xsl:choose>
			</xsl:when>
			<xsl:when test="not((ancestor::*[contains(@class, 'exclude') or contains(@class, 'include')])[last()][contains(@class, 'exclude')])">
				<xsl:value-of select="."/>
			</xsl:when>
		</xsl:choose>
	</xsl:template>

	<xsl:template match="comment()">
		<xsl:if test="starts-with(., 'usfm:')">
			<xsl:value-of select="extensions:UnescapeComment(substring(., 6))"/>
		</xsl:if>
	</xsl:template>
</xsl:stylesheet>
