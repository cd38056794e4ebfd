<?xml version="1.0" encoding="utf-8"?>
<!--
	The note editor, forward: a CommentThread (CommentThread.ToXml) to the editor's XHTML. It shows the
	verse and the selected text in its context, then each comment (author, date, what it changed, its
	text); the last comment's text is the only editable part (id "editregion"). The thread's data rides
	along unseen, read back by CommentEditorReverse.xslt: each element as an empty span "x_<name>"
	holding its attributes ("a:<name>:<value>") and its text ("t:<text>") as comments, the values
	escaped with extensions:EscapeComment. The last comment's Contents are taken from the edit region.
-->
<xsl:stylesheet version="1.0"
	xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
	xmlns:extensions="urn:extensions"
	exclude-result-prefixes="extensions">

	<xsl:output method="html" indent="no" encoding="utf-8"/>

	<xsl:param name="imagePath" select="''"/>
	<xsl:param name="allowEditLast" select="true()"/>
	<xsl:param name="editLinkSecondLast" select="false()"/>
	<xsl:param name="deleteLinkSecondLast" select="false()"/>

	<xsl:template match="/CommentThread">
		<div class="thread">
			<xsl:apply-templates select="ScrTextName | ContextScrTextName" mode="data"/>
			<div class="context">
				<span class="icon icon_{IconType}"></span>
				<span class="verseref"><xsl:value-of select="Comment[1]/@VerseRef"/></span>
				<xsl:text> </xsl:text>
				<xsl:value-of select="Comment[1]/ContextBefore"/>
				<span class="selectedtext"><xsl:value-of select="Comment[1]/SelectedText"/></span>
				<xsl:value-of select="Comment[1]/ContextAfter"/>
			</div>
			<xsl:apply-templates select="Comment"/>
		</div>
	</xsl:template>

	<xsl:template match="Comment">
		<xsl:variable name="index" select="count(preceding-sibling::Comment)"/>
		<xsl:variable name="last" select="not(following-sibling::Comment)"/>
		<xsl:variable name="secondLast" select="count(following-sibling::Comment) = 1"/>
		<div class="comment">
			<xsl:apply-templates select="." mode="data"/>
			<div class="commentheader">
				<span class="user"><xsl:value-of select="@User"/></span>
				<xsl:text> </xsl:text>
				<span class="date"><xsl:value-of select="extensions:FormatDate(@Date, 'g')"/></span>
				<xsl:if test="@Status = 'deleted'">
					<xsl:text> </xsl:text>
					<span class="status"><xsl:value-of select="extensions:Localize('Resolved')"/></span>
				</xsl:if>
				<xsl:if test="@Status = 'todo' and $index &gt; 0">
					<xsl:text> </xsl:text>
					<span class="status"><xsl:value-of select="extensions:Localize('Unresolved')"/></span>
				</xsl:if>
				<xsl:if test="@Status = 'done'">
					<xsl:text> </xsl:text>
					<span class="status"><xsl:value-of select="extensions:Localize('Done')"/></span>
				</xsl:if>
				<xsl:for-each select="Field[@Name = 'assigned']">
					<xsl:text> </xsl:text>
					<span class="assigned">
						<xsl:value-of select="extensions:Localize('Assigned to')"/>
						<xsl:text> </xsl:text>
						<xsl:choose>
							<xsl:when test=". = ''"><xsl:value-of select="extensions:Localize('(Unassigned)')"/></xsl:when>
							<xsl:when test=". = 'Team'"><xsl:value-of select="extensions:Localize('(Team)')"/></xsl:when>
							<xsl:otherwise><xsl:value-of select="."/></xsl:otherwise>
						</xsl:choose>
					</span>
				</xsl:for-each>
				<xsl:if test="$secondLast and $editLinkSecondLast">
					<xsl:text> </xsl:text>
					<a class="link" href="edit:"><xsl:value-of select="extensions:Localize('Edit')"/></a>
				</xsl:if>
				<xsl:if test="$secondLast and $deleteLinkSecondLast">
					<xsl:text> </xsl:text>
					<a class="link" href="delete:{$index}"><xsl:value-of select="extensions:Localize('Delete')"/></a>
				</xsl:if>
			</div>
			<xsl:choose>
				<xsl:when test="$last and $allowEditLast">
					<div id="editregion" contenteditable="true">
						<xsl:attribute name="class">
							<xsl:text>comment_editable contents</xsl:text>
							<xsl:if test="@Language != ''">
								<xsl:value-of select="concat(' language_', @Language)"/>
							</xsl:if>
						</xsl:attribute>
						<xsl:apply-templates select="Contents/node()"/>
					</div>
				</xsl:when>
				<xsl:otherwise>
					<div class="contents">
						<xsl:apply-templates select="Contents/node()"/>
					</div>
				</xsl:otherwise>
			</xsl:choose>
		</div>
	</xsl:template>

	<!-- a comment's text (the indenting of the serialized thread is none of it) -->
	<xsl:template match="text()[normalize-space() = '' and contains(., '&#10;') and ../*]"/>

	<xsl:template match="p">
		<p><xsl:apply-templates/></p>
	</xsl:template>

	<xsl:template match="bold">
		<strong><xsl:apply-templates/></strong>
	</xsl:template>

	<xsl:template match="italic">
		<em><xsl:apply-templates/></em>
	</xsl:template>

	<xsl:template match="language">
		<span class="language_{@name}"><xsl:apply-templates/></span>
	</xsl:template>

	<!-- the data -->
	<xsl:template match="*" mode="data">
		<span class="x_{local-name()}">
			<xsl:for-each select="@*">
				<xsl:comment>
					<xsl:value-of select="concat('a:', local-name(), ':', extensions:EscapeComment(string(.)))"/>
				</xsl:comment>
			</xsl:for-each>
			<xsl:apply-templates mode="data"/>
		</span>
	</xsl:template>

	<xsl:template match="text()" mode="data">
		<xsl:comment>
			<xsl:value-of select="concat('t:', extensions:EscapeComment(string(.)))"/>
		</xsl:comment>
	</xsl:template>

	<!-- the indenting of the serialized thread -->
	<xsl:template match="text()[normalize-space() = '' and contains(., '&#10;') and ../*]" mode="data"/>

	<!-- the last comment's text is the edit region's -->
	<xsl:template match="Comment[not(following-sibling::Comment)]/Contents" mode="data"/>
</xsl:stylesheet>
