<?xml version="1.0" encoding="utf-8"?>
<!--
	The diff views (DiffViewSource): a view's forward transform ("view:BaseView.xslt" is replaced by
	the view's own) with the changes of a comparison marked. Its input is the USX of DiffToXml: an
	element or text of the pane's own side carries diffop ("add" or "remove") and diffid; a token of
	the other side is an empty text element with diffop, diffid and its USFM in difftext. Each
	change shows in a span of class "diffadd" or "diffremove" whose last child is the comment
	"diffid:<id>"; a change of the other side is that comment alone when its diffop is HideDiffOp,
	else its USFM in a span left out of the text ("exclude"). Chapters and paragraphs wrap what
	follows them (DiffToXml nests them), so a verse's chapter may be an ancestor.
-->
<xsl:stylesheet version="1.0"
	xmlns:xsl="http://www.w3.org/1999/XSL/Transform">

	<xsl:import href="view:BaseView.xslt"/>

	<xsl:output method="html" indent="no" encoding="utf-8"/>

	<xsl:param name="HideDiffOp"/>
	<xsl:param name="HideUnchangedPara" select="false()"/>
	<xsl:param name="ExtraParaStyle"/>
	<xsl:param name="UnchangedChapterPre"/>
	<xsl:param name="UnchangedChapterPost"/>

	<!-- a token of the other side -->
	<xsl:template match="text[@difftext]" mode="formatted">
		<xsl:choose>
			<xsl:when test="@diffop = $HideDiffOp">
				<xsl:call-template name="diffId"/>
			</xsl:when>
			<xsl:otherwise>
				<span class="diff{@diffop} exclude">
					<xsl:value-of select="@difftext"/>
					<xsl:call-template name="diffId"/>
				</span>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<xsl:template match="text[@diffop and not(@difftext)] | verse[@diffop] | char[@diffop] | note[@diffop] | unmatched[@diffop]" mode="formatted">
		<span class="diff{@diffop}">
			<xsl:apply-imports/>
			<xsl:call-template name="diffId"/>
		</span>
	</xsl:template>

	<xsl:template match="book" mode="formatted">
		<xsl:call-template name="diffMark"/>
		<xsl:apply-imports/>
	</xsl:template>

	<xsl:template match="chapter" mode="formatted">
		<xsl:call-template name="diffMark"/>
		<xsl:choose>
			<xsl:when test="$HideUnchangedPara and not(descendant-or-self::*[@diffop])">
				<div class="unchangedchapter exclude" contenteditable="false">
					<xsl:value-of select="concat($UnchangedChapterPre, @number, $UnchangedChapterPost)"/>
				</div>
				<div style="display:none"><xsl:apply-imports/></div>
			</xsl:when>
			<xsl:otherwise>
				<xsl:apply-imports/>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<xsl:template match="para" mode="formatted">
		<xsl:call-template name="diffMark"/>
		<xsl:choose>
			<xsl:when test="$HideUnchangedPara and not(descendant-or-self::*[@diffop])">
				<div style="display:none"><xsl:apply-imports/></div>
			</xsl:when>
			<xsl:when test="$ExtraParaStyle != ''">
				<div style="{$ExtraParaStyle}"><xsl:apply-imports/></div>
			</xsl:when>
			<xsl:otherwise>
				<xsl:apply-imports/>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<!-- an added or removed book, chapter or paragraph marker: an empty span before it -->
	<xsl:template name="diffMark">
		<xsl:if test="@diffop">
			<span class="diff{@diffop}"><xsl:call-template name="diffId"/></span>
		</xsl:if>
	</xsl:template>

	<xsl:template name="diffId">
		<xsl:comment>diffid:<xsl:value-of select="@diffid"/></xsl:comment>
	</xsl:template>

	<!-- the verse's chapter is the nearest before it or around it -->
	<xsl:template name="verseId">
		<xsl:attribute name="id">
			<xsl:value-of select="concat('cv', (ancestor::chapter | preceding::chapter)[last()]/@number, '_', @number)"/>
		</xsl:attribute>
	</xsl:template>
</xsl:stylesheet>
