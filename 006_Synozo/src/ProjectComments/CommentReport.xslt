<?xml version="1.0" encoding="utf-8"?>
<!--
	The notes report (CreateCommentReportForm): a ThreadList of CommentThreads, in project and verse
	order, to XHTML for XmlReportForm. A heading for each project and book; each thread with its tag icon
	(class from commentreport:GetClassName), its verse, the selected text in its context and its
	comments.
-->
<xsl:stylesheet version="1.0"
	xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
	xmlns:extensions="urn:extensions"
	xmlns:commentreport="urn:commentreport"
	exclude-result-prefixes="extensions commentreport">

	<xsl:output method="html" indent="no" encoding="utf-8"/>

	<xsl:template match="/ThreadList">
		<xsl:if test="not(CommentThread)">
			<div class="emptyText"><xsl:value-of select="extensions:Localize('No notes')"/></div>
		</xsl:if>
		<xsl:apply-templates select="CommentThread"/>
	</xsl:template>

	<xsl:template match="CommentThread">
		<xsl:variable name="book" select="substring-before(Comment[1]/@VerseRef, ' ')"/>
		<xsl:variable name="previous" select="preceding-sibling::CommentThread[1]"/>
		<xsl:if test="not($previous/ScrTextName = ScrTextName) or substring-before($previous/Comment[1]/@VerseRef, ' ') != $book">
			<div class="book"><xsl:value-of select="concat(ScrTextName, ' - ', $book)"/></div>
		</xsl:if>
		<div class="thread">
			<span class="{commentreport:GetClassName(string((Comment[@Status != ''])[last()]/@Status), string(ScrTextName),
				string((Comment/TagAdded)[last()]), string(ReadStatus), string(Comment[1]/@Type))}"></span>
			<xsl:text> </xsl:text>
			<span class="verseref"><xsl:value-of select="Comment[1]/@VerseRef"/></span>
			<xsl:text> </xsl:text>
			<xsl:value-of select="Comment[1]/ContextBefore"/>
			<span class="selectedtext"><xsl:value-of select="Comment[1]/SelectedText"/></span>
			<xsl:value-of select="Comment[1]/ContextAfter"/>
			<xsl:for-each select="Comment">
				<div class="comment">
					<span class="user"><xsl:value-of select="@User"/></span>
					<xsl:text> </xsl:text>
					<span class="date"><xsl:value-of select="extensions:FormatDate(@Date, 'g')"/></span>
					<xsl:if test="@Status = 'deleted'">
						<span class="status"><xsl:value-of select="concat(' ', extensions:Localize('Resolved'))"/></span>
					</xsl:if>
					<xsl:for-each select="Contents/p">
						<p class="contents"><xsl:value-of select="."/></p>
					</xsl:for-each>
				</div>
			</xsl:for-each>
		</div>
	</xsl:template>
</xsl:stylesheet>
