<?xml version="1.0" encoding="utf-8"?>
<!--
	The StandardNotes view (the notes pane of the Standard view), forward: each note of the text as
	a line "chapter:verse caller" followed by its text as USFM, which is the only part that can be
	edited (class "editabletext", with one padding no-break space before it, and five more when it
	is empty). All the rest of the text is carried in "usfm:" comments, so the pane gives back the
	whole text; verse, chapter and book places keep their "cv" ids, and each note is "callee_<n>",
	n being its caller's number in the Standard view. The place's own marker comment is followed by
	a byte order mark, so that the converter does not join it to the text's comments and a seek to
	just past the marker (moving the editor to a reference) stops there. Read back by
	Standard-Reverse.xslt.
-->
<xsl:stylesheet version="1.0"
	xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
	xmlns:extensions="urn:extensions"
	xmlns:usfm="urn:usfmextensions"
	exclude-result-prefixes="extensions usfm">

	<xsl:import href="view:Standard.xslt"/>

	<xsl:output method="html" indent="no" encoding="utf-8"/>

	<xsl:template match="/">
		<xsl:apply-templates select="usx/node()"/>
	</xsl:template>

	<xsl:template match="book">
		<span class="place" id="cv1_0"></span>
		<xsl:call-template name="usfmComment">
			<xsl:with-param name="usfm" select="concat('\', @style, ' ', @code, ' ')"/>
		</xsl:call-template>
		<xsl:call-template name="textStart"/>
		<xsl:apply-templates/>
	</xsl:template>

	<xsl:template match="chapter">
		<xsl:if test="@number != '1' or not(preceding::book)">
			<span class="place">
				<xsl:call-template name="chapterId"/>
			</span>
		</xsl:if>
		<xsl:call-template name="usfmComment">
			<xsl:with-param name="usfm">
				<xsl:value-of select="concat('&#10;\', @style, ' ', @number)"/>
				<xsl:call-template name="chapterExtras"/>
				<xsl:text> </xsl:text>
			</xsl:with-param>
		</xsl:call-template>
		<xsl:call-template name="textStart"/>
		<xsl:apply-templates/>
	</xsl:template>

	<xsl:template match="para">
		<xsl:call-template name="usfmComment">
			<xsl:with-param name="usfm" select="concat('&#10;\', @style, ' ')"/>
		</xsl:call-template>
		<xsl:apply-templates/>
	</xsl:template>

	<xsl:template match="verse">
		<span class="place">
			<xsl:call-template name="verseId"/>
		</span>
		<xsl:call-template name="usfmComment">
			<xsl:with-param name="usfm">
				<xsl:apply-templates select="." mode="usfm"/>
			</xsl:with-param>
		</xsl:call-template>
		<xsl:call-template name="textStart"/>
		<xsl:apply-templates/>
	</xsl:template>

	<xsl:template match="char">
		<xsl:variable name="marker">
			<xsl:if test="parent::char">+</xsl:if>
			<xsl:value-of select="@style"/>
		</xsl:variable>
		<xsl:call-template name="usfmComment">
			<xsl:with-param name="usfm" select="concat('\', $marker, ' ')"/>
		</xsl:call-template>
		<xsl:apply-templates/>
		<xsl:if test="not(@closed = 'false')">
			<xsl:call-template name="usfmComment">
				<xsl:with-param name="usfm" select="concat('\', $marker, '*')"/>
			</xsl:call-template>
		</xsl:if>
	</xsl:template>

	<xsl:template match="figure | link | optbreak | unmatched">
		<xsl:call-template name="usfmComment">
			<xsl:with-param name="usfm">
				<xsl:apply-templates select="." mode="usfm"/>
			</xsl:with-param>
		</xsl:call-template>
	</xsl:template>

	<xsl:template match="row">
		<xsl:call-template name="usfmComment">
			<xsl:with-param name="usfm" select="concat('&#10;\', @style, ' ')"/>
		</xsl:call-template>
		<xsl:apply-templates/>
	</xsl:template>

	<xsl:template match="cell">
		<xsl:call-template name="usfmComment">
			<xsl:with-param name="usfm" select="concat('\', @style, ' ')"/>
		</xsl:call-template>
		<xsl:apply-templates/>
	</xsl:template>

	<xsl:template match="sidebar">
		<xsl:call-template name="usfmComment">
			<xsl:with-param name="usfm">
				<xsl:value-of select="concat('&#10;\', @style, ' ')"/>
				<xsl:if test="@category"><xsl:value-of select="concat('\cat ', @category, '\cat* ')"/></xsl:if>
			</xsl:with-param>
		</xsl:call-template>
		<xsl:apply-templates/>
		<xsl:if test="not(@closed = 'false')">
			<xsl:call-template name="usfmComment">
				<xsl:with-param name="usfm" select="'&#10;\esbe '"/>
			</xsl:call-template>
		</xsl:if>
	</xsl:template>

	<!-- annotations are not shown in the notes pane; their text stays -->
	<xsl:template match="annot">
		<xsl:apply-templates/>
	</xsl:template>

	<xsl:template match="text()">
		<xsl:call-template name="usfmComment">
			<xsl:with-param name="usfm" select="string(.)"/>
		</xsl:call-template>
	</xsl:template>

	<xsl:template match="note">
		<span class="note usfm_{@style}" id="callee_{count(preceding::note) + 1}">
			<span class="notelabel exclude" contenteditable="false">
				<xsl:value-of select="concat(preceding::chapter[1]/@number, ':', preceding::verse[1]/@number, ' ')"/>
			</span>
			<span class="notecallee exclude" contenteditable="false">
				<xsl:call-template name="callerText"/>
			</span>
			<xsl:call-template name="usfmComment">
				<xsl:with-param name="usfm">
					<xsl:value-of select="concat('\', @style, ' ', @caller, ' ')"/>
					<xsl:if test="@category"><xsl:value-of select="concat('\cat ', @category, '\cat* ')"/></xsl:if>
				</xsl:with-param>
			</xsl:call-template>
			<span class="editabletext">
				<xsl:text>&#160;</xsl:text>
				<xsl:apply-templates select="." mode="noteText"/>
			</span>
			<xsl:if test="not(@closed = 'false')">
				<xsl:call-template name="usfmComment">
					<xsl:with-param name="usfm" select="concat('\', @style, '*')"/>
				</xsl:call-template>
			</xsl:if>
		</span>
	</xsl:template>

	<!-- the note's text as USFM (FormattedNotes shows it formatted instead) -->
	<xsl:template match="note" mode="noteText">
		<xsl:variable name="text">
			<xsl:apply-templates mode="usfm"/>
		</xsl:variable>
		<xsl:value-of select="usfm:RenderSpaces(string($text), false())"/>
		<xsl:if test="string($text) = ''">&#160;&#160;&#160;&#160;&#160;</xsl:if>
	</xsl:template>
</xsl:stylesheet>
