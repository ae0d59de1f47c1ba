<?xml version="1.0" encoding="utf-8"?>
<!-- Turns a GetDatasToPrintRet document into a plain HTML page of its DataToPrint contents. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes"/>
  <xsl:template match="/GetDatasToPrintRet">
    <html>
      <body>
        <xsl:for-each select="DataToPrint[not(xsl:stylesheet)]">
          <div>
            <xsl:copy-of select="node()"/>
          </div>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
