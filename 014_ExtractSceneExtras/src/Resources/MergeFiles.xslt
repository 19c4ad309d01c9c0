<?xml version="1.0" encoding="utf-8"?>
<!-- Scene merge: copies the scene, taking out the objects that the extraction listed in
     mergelist.xml made again, and adds the extracted objects to the first game object folder,
     each keeping the screenId of the object it replaces. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
  xmlns:home="http://scenes.example/schema/sceneeditor/1_1_0">
  <xsl:output indent="yes"/>
  <xsl:variable name="extracted" select="document(string(document('mergelist.xml')/list/extracted))//home:gameObject"/>
  <xsl:variable name="old" select="//home:gameObject[@name = $extracted/@name]"/>
  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()"/>
    </xsl:copy>
  </xsl:template>
  <xsl:template match="home:gameObject">
    <xsl:if test="not(@name = $extracted/@name)">
      <xsl:copy>
        <xsl:apply-templates select="@*|node()"/>
      </xsl:copy>
    </xsl:if>
  </xsl:template>
  <xsl:template match="home:gameObjectFolder">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()"/>
      <xsl:if test="generate-id() = generate-id((//home:gameObjectFolder)[1])">
        <xsl:for-each select="$extracted">
          <xsl:copy>
            <xsl:copy-of select="@*"/>
            <xsl:copy-of select="$old[@name = current()/@name]/@screenId"/>
            <xsl:copy-of select="node()"/>
          </xsl:copy>
        </xsl:for-each>
      </xsl:if>
    </xsl:copy>
  </xsl:template>
</xsl:stylesheet>
