<?xml version="1.0" encoding="utf-8"?>
<!--
	The notes list (CommentListForm): a ThreadList of CommentThreads to XHTML. Each thread (id: its
	thread id, so the list can scroll to it) shows its tag icon and "Reply" (links "open:<thread>",
	which open it), its verse (link "goto:<thread>", which shows it in the editor), the selected text in
	its context, who it is assigned to, and its comments. An empty list (class "emptyText") shows the
	text it holds. SortOrder "assigned" heads each run of threads with the user they are assigned to.
-->
<xsl:stylesheet version="1.0"
	xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
	xmlns:extensions="urn:extensions"
	exclude-result-prefixes="extensions">

	<xsl:output method="html" indent="no" encoding="utf-8"/>

	<xsl:param name="SortOrder" select="'verse'"/>

	<xsl:template match="/ThreadList[@class = 'emptyText']" priority="1">
		<div class="emptyText"><xsl:value-of select="."/></div>
	</xsl:template>

	<xsl:template match="/ThreadList">
		<xsl:apply-templates select="CommentThread"/>
	</xsl:template>

	<xsl:template match="CommentThread">
		<xsl:variable name="id" select="Comment[1]/@Thread"/>
		<xsl:variable name="tag" select="(Comment/TagAdded)[last()]"/>
		<xsl:if test="$SortOrder = 'assigned' and not(preceding-sibling::CommentThread[1]/AssignedUser = AssignedUser)">
			<div class="heading">
				<xsl:call-template name="user">
					<xsl:with-param name="name" select="AssignedUser"/>
				</xsl:call-template>
			</div>
		</xsl:if>
		<div class="thread" id="{$id}">
			<div class="threadheader">
				<a href="open:{$id}">
					<span>
						<xsl:attribute name="class">
							<xsl:text>tag </xsl:text>
							<xsl:choose>
								<xsl:when test="IconType = 'Resolved'">Resolved</xsl:when>
								<xsl:otherwise>Color</xsl:otherwise>
							</xsl:choose>
							<xsl:value-of select="concat('_', ScrTextName, '_')"/>
							<xsl:value-of select="$tag"/>
							<xsl:if test="not($tag)">1</xsl:if>
							<xsl:if test="ReadStatus = 'Unread'"> unread</xsl:if>
						</xsl:attribute>
					</span>
				</a>
				<xsl:text> </xsl:text>
				<a class="verseref" href="goto:{$id}"><xsl:value-of select="Comment[1]/@VerseRef"/></a>
				<xsl:if test="../CommentThread[ScrTextName != current()/ScrTextName]">
					<span class="project"><xsl:value-of select="concat(' [', ScrTextName, ']')"/></span>
				</xsl:if>
				<xsl:text> </xsl:text>
				<xsl:value-of select="Comment[1]/ContextBefore"/>
				<span class="selectedtext"><xsl:value-of select="Comment[1]/SelectedText"/></span>
				<xsl:value-of select="Comment[1]/ContextAfter"/>
				<xsl:if test="AssignedUser != ''">
					<span class="assigned">
						<xsl:value-of select="concat(' ', extensions:Localize('Assigned to'), ' ')"/>
						<xsl:call-template name="user">
							<xsl:with-param name="name" select="AssignedUser"/>
						</xsl:call-template>
					</span>
				</xsl:if>
			</div>
			<xsl:for-each select="Comment">
				<div class="comment">
					<span class="user"><xsl:value-of select="@User"/></span>
					<xsl:text> </xsl:text>
					<span class="date"><xsl:value-of select="extensions:FormatDate(@Date, 'g')"/></span>
					<xsl:if test="@Status = 'deleted'">
						<span class="status"><xsl:value-of select="concat(' ', extensions:Localize('Resolved'))"/></span>
					</xsl:if>
					<xsl:apply-templates select="Contents/node()"/>
				</div>
			</xsl:for-each>
			<a class="reply" href="open:{$id}"><xsl:value-of select="extensions:Localize('Reply')"/></a>
		</div>
	</xsl:template>

	<xsl:template name="user">
		<xsl:param name="name"/>
		<xsl:choose>
			<xsl:when test="$name = ''"><xsl:value-of select="extensions:Localize('(Unassigned)')"/></xsl:when>
			<xsl:when test="$name = 'Team'"><xsl:value-of select="extensions:Localize('(Team)')"/></xsl:when>
			<xsl:otherwise><xsl:value-of select="$name"/></xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<!-- a comment's text (the indenting of the serialized threads is none of it) -->
	<xsl:template match="text()[normalize-space() = '' and contains(., '&#10;') and ../*]"/>

	<xsl:template match="p">
		<p class="contents"><xsl:apply-templates/></p>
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
</xsl:stylesheet>
