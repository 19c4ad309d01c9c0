<?xml version="1.0" encoding="utf-8"?>
<!-- Velvabex export to scene objects: one videoScreenType game object for each node whose
     shader is a material marked ScreenActive, placed by the HomeExtensions (Screen) functions. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
  xmlns:velvabex="http://tools.example/velvabex/1_23_0/velvabex"
  xmlns:gap="http://scenes.example/schema/sceneeditor/1_1_0"
  xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance"
  xmlns:ext="HomeExtensions" exclude-result-prefixes="velvabex ext">
  <xsl:output indent="yes"/>
  <xsl:template match="/">
    <gap:gameObjectFolder>
      <xsl:for-each select="//velvabex:material[velvabex:customData/velvabex:attribute/@name = 'ScreenActive']">
        <xsl:variable name="data" select="velvabex:customData/velvabex:attribute"/>
        <xsl:for-each select="//velvabex:node[velvabex:mesh/velvabex:vertexArray/velvabex:primitives/@shader = concat('|', current()/@name)]">
          <xsl:variable name="t" select="string(velvabex:translate)"/>
          <xsl:variable name="r" select="string(velvabex:rotEul)"/>
          <xsl:variable name="s" select="string(velvabex:scale)"/>
          <gap:gameObject xsi:type="videoScreenType" name="{$data[@name = 'Name']/@value}">
            <xsl:if test="$data[@name = 'ApplyToGeometry']">
              <xsl:attribute name="apply_to_geometry"><xsl:value-of select="$data[@name = 'ApplyToGeometry']/@value"/></xsl:attribute>
            </xsl:if>
            <gap:translate><xsl:value-of select="ext:GetTranslation($t, $r, $s)"/></gap:translate>
            <gap:rotate><xsl:value-of select="ext:GetRotation($t, $r, $s)"/></gap:rotate>
            <gap:scale><xsl:value-of select="ext:GetScale($t, $r, $s)"/></gap:scale>
          </gap:gameObject>
        </xsl:for-each>
      </xsl:for-each>
    </gap:gameObjectFolder>
  </xsl:template>
</xsl:stylesheet>
