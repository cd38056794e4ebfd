<?xml version="1.0" encoding="utf-8"?>
<!--
	The text collection (TextCollectionControl.ReloadMulti): one block per text, in order, with id
	item<N> (N from 0), a link select:<N> on its abbreviation that opens it below, its reference, and
	the verse in its font, size and direction. The verse's first node is a comment holding the
	text's name (SelectedScrText reads it).
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:output method="html" indent="no" encoding="utf-8"/>

	<xsl:template match="/resources">
		<xsl:for-each select="resource">
			<div class="resource" id="item{position() - 1}" dir="{@direction}" style="text-align: {@align}">
				<a class="abbrev" href="select:{position() - 1}"><xsl:value-of select="@abbrev"/></a>
				<xsl:text> </xsl:text>
				<span class="verseref"><xsl:value-of select="@verseref"/></span>
				<xsl:for-each select="versetext">
					<div class="versetext" style="font-family: '{@fontname}'; font-size: {@fontsize}pt">
						<xsl:comment><xsl:value-of select="@name"/></xsl:comment>
						<xsl:value-of select="."/>
					</div>
				</xsl:for-each>
			</div>
		</xsl:for-each>
	</xsl:template>
</xsl:stylesheet>
