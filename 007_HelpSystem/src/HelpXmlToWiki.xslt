<?xml version="1.0" encoding="utf-8"?>
<!-- A help answer's XML back to its wiki markup (the reverse of WikiRegex.txt). Elements with no
     wiki form are kept as they are. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:template match="/Answer">
		<Answer><xsl:apply-templates/></Answer>
	</xsl:template>
	<!-- A list ends its own line, so a paragraph after it needs one line break only. -->
	<xsl:template match="p">
		<xsl:choose>
			<xsl:when test="preceding-sibling::node()[1][self::ul or self::ol]"><xsl:text>&#10;</xsl:text></xsl:when>
			<xsl:otherwise><xsl:text>&#10;&#10;</xsl:text></xsl:otherwise>
		</xsl:choose>
	</xsl:template>
	<xsl:template match="ul|ol">
		<xsl:if test="preceding-sibling::node() and not(preceding-sibling::node()[1][self::p])"><xsl:text>&#10;</xsl:text></xsl:if>
		<xsl:apply-templates/>
	</xsl:template>
	<xsl:template match="ul/li"><xsl:text>* </xsl:text><xsl:apply-templates/><xsl:text>&#10;</xsl:text></xsl:template>
	<xsl:template match="ol/li"><xsl:text># </xsl:text><xsl:apply-templates/><xsl:text>&#10;</xsl:text></xsl:template>
	<xsl:template match="b"><xsl:text>'''</xsl:text><xsl:apply-templates/><xsl:text>'''</xsl:text></xsl:template>
	<xsl:template match="i"><xsl:text>''</xsl:text><xsl:apply-templates/><xsl:text>''</xsl:text></xsl:template>
	<xsl:template match="link">{link:<xsl:value-of select="@id"/>}</xsl:template>
	<xsl:template match="search">{search:<xsl:value-of select="."/>}</xsl:template>
	<xsl:template match="tip">{tip:<xsl:value-of select="."/>|<xsl:value-of select="@title"/>}</xsl:template>
	<xsl:template match="image">{image:<xsl:value-of select="@src"/>}</xsl:template>
	<xsl:template match="guidestep">{guidestep:<xsl:value-of select="@control"/>|<xsl:value-of select="@label"/>}</xsl:template>
	<xsl:template match="*"><xsl:copy-of select="."/></xsl:template>
</xsl:stylesheet>
