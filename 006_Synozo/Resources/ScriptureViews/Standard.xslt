<?xml version="1.0" encoding="utf-8"?>
<!--
	The Standard view, forward: USX (with the annotations the Annotator adds) to the editor's XHTML.
	What the editor reads back from the page (UsfmHtmlUtilities.GetUsfmAfter and Standard-Reverse.xslt):
	- an element whose class holds "usfmopen" or "usfmclosed" stands for the marker named by its
	  "usfm_<marker>" class ("\marker " before its content, and "\marker*" after it if closed; the
	  class "nested" gives "\+marker");
	- a comment "usfm:<escaped USFM>" stands for that USFM (escaped by EscapeComment);
	- text counts unless its nearest ancestor with "exclude" or "include" in its class has "exclude";
	- a div (or table row) and a br count as a space.
	Verse, chapter and book elements carry the ids "cv<chapter>_<verse>" (chapter 1's is on the book);
	each note's caller is "caller_<n>", with n its place among the text's notes.
	Other views import this one ("view:Standard.xslt") and use its "formatted" and "usfm" modes.
-->
<xsl:stylesheet version="1.0"
	xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
	xmlns:extensions="urn:extensions"
	xmlns:usfm="urn:usfmextensions"
	exclude-result-prefixes="extensions usfm">

	<xsl:output method="html" indent="no" encoding="utf-8"/>

	<xsl:param name="book"/>
	<xsl:param name="scrTextName"/>
	<xsl:param name="scrTextDir"/>
	<xsl:param name="settingsDir"/>
	<xsl:param name="footnoteCallers"/>
	<xsl:param name="crossReferenceCallers"/>

	<xsl:template match="/">
		<xsl:apply-templates select="usx/node()" mode="formatted"/>
	</xsl:template>

	<!-- ===================== formatted: the text as it reads ===================== -->

	<xsl:template match="book" mode="formatted">
		<div class="usfm_{@style} usfmopen {@status}" id="cv1_0">
			<xsl:value-of select="concat(@code, ' ')"/>
			<xsl:apply-templates mode="formatted"/>
		</div>
	</xsl:template>

	<xsl:template match="chapter" mode="formatted">
		<div class="usfm_{@style} usfmopen {@status}">
			<xsl:call-template name="chapterId"/>
			<xsl:value-of select="@number"/>
			<xsl:if test="@altnumber or @pubnumber">
				<xsl:call-template name="usfmComment">
					<xsl:with-param name="usfm">
						<xsl:call-template name="chapterExtras"/>
					</xsl:with-param>
				</xsl:call-template>
			</xsl:if>
		</div>
		<xsl:apply-templates mode="formatted"/>
	</xsl:template>

	<xsl:template match="para" mode="formatted">
		<div class="usfm_{@style} usfmopen {@status}">
			<xsl:call-template name="textStart"/>
			<xsl:apply-templates mode="formatted"/>
		</div>
	</xsl:template>

	<xsl:template match="verse" mode="formatted">
		<span class="usfm_{@style} verse exclude {@status}" contenteditable="false">
			<xsl:call-template name="verseId"/>
			<xsl:choose>
				<xsl:when test="@pubnumber"><xsl:value-of select="@pubnumber"/></xsl:when>
				<xsl:otherwise><xsl:value-of select="@number"/></xsl:otherwise>
			</xsl:choose>
		</span>
		<xsl:call-template name="usfmComment">
			<xsl:with-param name="usfm">
				<xsl:apply-templates select="." mode="usfm"/>
			</xsl:with-param>
		</xsl:call-template>
		<xsl:call-template name="textStart"/>
		<xsl:apply-templates mode="formatted"/>
	</xsl:template>

	<xsl:template match="char" mode="formatted">
		<span>
			<xsl:attribute name="class">
				<xsl:value-of select="concat('usfm_', @style)"/>
				<xsl:choose>
					<xsl:when test="@closed = 'false'"> usfmopen</xsl:when>
					<xsl:otherwise> usfmclosed</xsl:otherwise>
				</xsl:choose>
				<xsl:if test="parent::char"> nested</xsl:if>
				<xsl:if test="@status"><xsl:value-of select="concat(' ', @status)"/></xsl:if>
			</xsl:attribute>
			<xsl:apply-templates mode="formatted"/>
		</span>
	</xsl:template>

	<!-- a note shows as its caller; the whole note is kept in the caller's comment -->
	<xsl:template match="note" mode="formatted">
		<span class="caller usfm_{@style} exclude" id="caller_{count(preceding::note) + 1}" contenteditable="false">
			<xsl:call-template name="callerText"/>
			<xsl:call-template name="usfmComment">
				<xsl:with-param name="usfm">
					<xsl:apply-templates select="." mode="usfm"/>
				</xsl:with-param>
			</xsl:call-template>
		</span>
		<xsl:call-template name="textStart"/>
	</xsl:template>

	<xsl:template match="figure" mode="formatted">
		<span class="usfm_{@style} usfmclosed figure exclude" contenteditable="false">
			<xsl:call-template name="usfmComment">
				<xsl:with-param name="usfm">
					<xsl:call-template name="figureFields"/>
				</xsl:with-param>
			</xsl:call-template>
			<xsl:value-of select="."/>
			<xsl:text> </xsl:text>
			<span class="figlink"><xsl:comment>link:fig:<xsl:value-of select="@file"/></xsl:comment>[<xsl:value-of select="@file"/>]</span>
		</span>
		<xsl:call-template name="textStart"/>
	</xsl:template>

	<!-- the first child is the "link:" comment that LinkClickedEditHandler follows -->
	<xsl:template match="link" mode="formatted">
		<span class="usfm_{@style} usfmclosed link">
			<xsl:comment>link:<xsl:value-of select="@target"/></xsl:comment>
			<xsl:value-of select="@display"/>
			<xsl:call-template name="usfmComment">
				<xsl:with-param name="usfm" select="concat('|', @target)"/>
			</xsl:call-template>
		</span>
	</xsl:template>

	<xsl:template match="optbreak" mode="formatted">//</xsl:template>

	<xsl:template match="unmatched" mode="formatted">
		<span class="unmatched"><xsl:value-of select="concat('\', @marker)"/></span>
	</xsl:template>

	<xsl:template match="table" mode="formatted">
		<table class="usfmtable"><xsl:apply-templates mode="formatted"/></table>
	</xsl:template>

	<xsl:template match="row" mode="formatted">
		<tr class="usfm_{@style} usfmopen"><xsl:apply-templates mode="formatted"/></tr>
	</xsl:template>

	<xsl:template match="cell" mode="formatted">
		<td class="usfm_{@style} usfmopen"><xsl:apply-templates mode="formatted"/></td>
	</xsl:template>

	<xsl:template match="sidebar" mode="formatted">
		<div class="usfm_{@style} usfmopen sidebar">
			<xsl:if test="@category">
				<xsl:call-template name="usfmComment">
					<xsl:with-param name="usfm" select="concat('\cat ', @category, '\cat* ')"/>
				</xsl:call-template>
			</xsl:if>
			<xsl:apply-templates mode="formatted"/>
		</div>
		<xsl:if test="not(@closed = 'false')">
			<div class="usfm_esbe usfmopen"></div>
		</xsl:if>
	</xsl:template>

	<!-- an annotation: its text (if any), its icon, and its id as the last child (a comment) -->
	<xsl:template match="annot" mode="formatted">
		<span>
			<xsl:attribute name="class">
				<xsl:value-of select="concat('annot_', @style)"/>
				<xsl:if test="@status = 'unread'"> unread</xsl:if>
			</xsl:attribute>
			<xsl:if test="not(node())">
				<xsl:attribute name="contenteditable">false</xsl:attribute>
			</xsl:if>
			<xsl:if test="@icon"><img src="{@icon}"/></xsl:if>
			<xsl:apply-templates mode="formatted"/>
			<xsl:comment><xsl:value-of select="@id"/></xsl:comment>
		</span>
	</xsl:template>

	<xsl:template match="text()" mode="formatted">
		<xsl:value-of select="usfm:RenderSpaces(string(.), false())"/>
	</xsl:template>

	<!-- ===================== usfm: the USFM an element stands for ===================== -->

	<xsl:template match="note" mode="usfm">
		<xsl:value-of select="concat('\', @style, ' ', @caller, ' ')"/>
		<xsl:if test="@category"><xsl:value-of select="concat('\cat ', @category, '\cat* ')"/></xsl:if>
		<xsl:apply-templates mode="usfm"/>
		<xsl:if test="not(@closed = 'false')"><xsl:value-of select="concat('\', @style, '*')"/></xsl:if>
	</xsl:template>

	<xsl:template match="char" mode="usfm">
		<xsl:variable name="marker">
			<xsl:if test="parent::char">+</xsl:if>
			<xsl:value-of select="@style"/>
		</xsl:variable>
		<xsl:value-of select="concat('\', $marker, ' ')"/>
		<xsl:apply-templates mode="usfm"/>
		<xsl:if test="not(@closed = 'false')"><xsl:value-of select="concat('\', $marker, '*')"/></xsl:if>
	</xsl:template>

	<xsl:template match="verse" mode="usfm">
		<xsl:value-of select="concat('\', @style, ' ', @number, ' ')"/>
		<xsl:if test="@altnumber"><xsl:value-of select="concat('\va ', @altnumber, '\va*')"/></xsl:if>
		<xsl:if test="@pubnumber"><xsl:value-of select="concat('\vp ', @pubnumber, '\vp*')"/></xsl:if>
	</xsl:template>

	<xsl:template match="figure" mode="usfm">
		<xsl:value-of select="concat('\', @style, ' ')"/>
		<xsl:call-template name="figureFields"/>
		<xsl:value-of select="concat('\', @style, '*')"/>
	</xsl:template>

	<xsl:template match="link" mode="usfm">
		<xsl:value-of select="concat('\', @style, ' ', @display, '|', @target, '\', @style, '*')"/>
	</xsl:template>

	<xsl:template match="optbreak" mode="usfm">//</xsl:template>

	<xsl:template match="unmatched" mode="usfm">
		<xsl:value-of select="concat('\', @marker)"/>
	</xsl:template>

	<xsl:template match="annot" mode="usfm">
		<xsl:apply-templates mode="usfm"/>
	</xsl:template>

	<xsl:template match="text()" mode="usfm">
		<xsl:value-of select="."/>
	</xsl:template>

	<!-- ===================== shared pieces ===================== -->

	<xsl:template name="usfmComment">
		<xsl:param name="usfm"/>
		<xsl:comment>usfm:<xsl:value-of select="extensions:EscapeComment(string($usfm))"/></xsl:comment>
	</xsl:template>

	<!--
		A byte order mark (which the editor drops from the USFM it reads) starts each paragraph and the
		text after a verse number, caller or figure: an empty paragraph (as Enter makes) has a place
		for the caret, and a selection from a text's first letter starts in that text, not at the end
		of the excluded text before it.
	-->
	<xsl:template name="textStart">
		<xsl:text>&#xFEFF;</xsl:text>
	</xsl:template>

	<!-- chapter 1's place is the book's (cv1_0) unless the text has no book line -->
	<xsl:template name="chapterId">
		<xsl:if test="@number != '1' or not(preceding::book)">
			<xsl:attribute name="id"><xsl:value-of select="concat('cv', @number, '_0')"/></xsl:attribute>
		</xsl:if>
	</xsl:template>

	<xsl:template name="chapterExtras">
		<xsl:if test="@altnumber"><xsl:value-of select="concat(' \ca ', @altnumber, '\ca*')"/></xsl:if>
		<xsl:if test="@pubnumber"><xsl:value-of select="concat(' \cp ', @pubnumber)"/></xsl:if>
	</xsl:template>

	<xsl:template name="verseId">
		<xsl:attribute name="id">
			<xsl:value-of select="concat('cv', preceding::chapter[1]/@number, '_', @number)"/>
		</xsl:attribute>
	</xsl:template>

	<xsl:template name="figureFields">
		<xsl:value-of select="concat(@desc, '|', @file, '|', @size, '|', @loc, '|', @copy, '|', ., '|', @ref)"/>
	</xsl:template>

	<!-- "+" callers are numbered from the project's caller lists, footnotes and cross references apart -->
	<xsl:template name="callerText">
		<xsl:choose>
			<xsl:when test="@caller = '+' and contains(@style, 'x')">
				<xsl:value-of select="usfm:GetNthCaller($crossReferenceCallers, count(preceding::note[@caller = '+' and contains(@style, 'x')]) + 1)"/>
			</xsl:when>
			<xsl:when test="@caller = '+'">
				<xsl:value-of select="usfm:GetNthCaller($footnoteCallers, count(preceding::note[@caller = '+' and not(contains(@style, 'x'))]) + 1)"/>
			</xsl:when>
			<xsl:otherwise><xsl:value-of select="@caller"/></xsl:otherwise>
		</xsl:choose>
	</xsl:template>
</xsl:stylesheet>
