<?xml version="1.0" encoding="utf-8"?>
<!--
	The FormattedNotes view (the notes pane of the Preview view), forward: the notes as in
	StandardNotes, but each note's text formatted as in the Standard view (its markers shown by
	their styles). Read back by Standard-Reverse.xslt.
-->
<xsl:stylesheet version="1.0"
	xmlns:xsl="http://www.w3.org/1999/XSL/Transform">

	<xsl:import href="view:StandardNotes.xslt"/>

	<xsl:output method="html" indent="no" encoding="utf-8"/>

	<xsl:template match="note" mode="noteText">
		<xsl:apply-templates mode="formatted"/>
		<xsl:if test="not(node())">&#160;&#160;&#160;&#160;&#160;</xsl:if>
	</xsl:template>
</xsl:stylesheet>
