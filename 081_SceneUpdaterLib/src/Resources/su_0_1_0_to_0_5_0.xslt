<?xml version="1.0" encoding="utf-8"?>
<!-- Scene 0.1.0 to 0.5.0: moves every node of the 0.1.0 namespace into the 0.5.0 one, the root keeping
     the default namespace declaration that the version is read from. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
  xmlns:msxsl="urn:schemas-microsoft-com:xslt" xmlns:gap="http://home.soltaza.net/schema/sceneeditor/0_5_0" exclude-result-prefixes="msxsl">
  <xsl:output indent="yes"/>
  <xsl:variable name="from" select="'gap'"/>
  <xsl:variable name="to" select="'http://home.soltaza.net/schema/sceneeditor/0_5_0'"/>
  <xsl:template match="/*" priority="1">
    <xsl:variable name="ns"><gap:ns xmlns="http://home.soltaza.net/schema/sceneeditor/0_5_0"/></xsl:variable>
    <xsl:element name="{name()}" namespace="{$to}">
      <xsl:copy-of select="namespace::*[. != $from] | msxsl:node-set($ns)/*/namespace::*[. = $to]"/>
      <xsl:apply-templates select="@*|node()"/>
    </xsl:element>
  </xsl:template>
  <xsl:template match="*[namespace-uri() = 'gap']">
    <xsl:element name="{name()}" namespace="{$to}">
      <xsl:apply-templates select="@*|node()"/>
    </xsl:element>
  </xsl:template>
  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()"/>
    </xsl:copy>
  </xsl:template>
</xsl:stylesheet>
