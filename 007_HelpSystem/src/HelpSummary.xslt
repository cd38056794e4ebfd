<?xml version="1.0" encoding="utf-8"?>
<!-- The search box's drop-down (HelpLauncherControl): one line per topic found (HelpItems), its
     question linking to http://somehost/open:<Id>, which opens the topic in the help browser. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:output method="html" encoding="utf-8"/>
	<xsl:param name="RightToLeft" select="false()"/>

	<xsl:template match="/HelpItems">
		<html>
			<head>
				<style type="text/css">
					body { font-family: sans-serif; font-size: 9pt; margin: 2px; }
					div { padding: 1px 0; }
				</style>
			</head>
			<body>
				<xsl:if test="$RightToLeft"><xsl:attribute name="dir">rtl</xsl:attribute></xsl:if>
				<xsl:for-each select="HelpItem">
					<div><a href="http://somehost/open:{Id}"><xsl:value-of select="Question"/></a></div>
				</xsl:for-each>
			</body>
		</html>
	</xsl:template>
</xsl:stylesheet>
