/*
 * Turns one Action element of the table definition into an IPC call for a selected row, to be sent
 * later. The IpcEvent child names the call. The IpcArgument text is expanded by evaluating each
 * #...# XPath segment against the row's input node, so one action gives row-specific arguments.
 * Name and IsDefault let the form split actions between selection-change sends and the right-click
 * menu.
 */
using System;
using System.Xml;
using System.Xml.XPath;

using DccComms;

namespace HomeTable
{
    public class Action 
    {
        protected XmlElement m_xeAction;

        public Action(XmlElement xeAction)
        {
            m_xeAction = xeAction;
        }

        public DccCommsCall GetIpcMessage(RowEntry Row)
        {
            string strIpcEvent = XmlHelpers.GetChildValue(m_xeAction, "IpcEvent");
            string strIpcArguments = XmlHelpers.GetChildValue(m_xeAction, "IpcArgument");
            
            // evaluate any x-path expressions in the string
            bool bFound = true;
            // After each substitution the scan restarts from the start of the new text, so a
            // result that itself holds two '#' characters is expanded again. A '#' with no partner
            // is left unchanged and scanning moves past it.
            while (bFound)
            {
                bFound = false;
                for (int idx = 0; idx < strIpcArguments.Length; idx++)
                {
                    // find a '#'
                    if (strIpcArguments[idx] == '#')
                    {
                        for (int idx2 = idx + 1; idx2 < strIpcArguments.Length; idx2++)
                        {
                            if (strIpcArguments[idx2] == '#')
                            {
                                // evaluate between idx+1 and idx2-1
                                string strXPath = strIpcArguments.Substring(idx + 1, idx2 - idx - 1);
                                XPathExpression xpeIpcArg = null;
                                try
                                {
                                    xpeIpcArg = XPathExpression.Compile(strXPath);
                                }
                                catch
                                {
                                    System.Windows.Forms.MessageBox.Show("Can't compile x-path expression:\n" + strXPath , 
                                        "Action Error", 
                                        System.Windows.Forms.MessageBoxButtons.OK, 
                                        System.Windows.Forms.MessageBoxIcon.Error);                           
                                }
                                // When evaluation fails or gives a non-string result (a number,
                                // boolean or node-set), the error box is shown and the whole #...#
                                // pair is replaced by this empty string.
                                string strResult = "";
                                try
                                {
                                    strResult = (string)Row.m_xpnInput.Evaluate(xpeIpcArg);
                                }
                                catch
                                {
                                    System.Windows.Forms.MessageBox.Show("The x-path trigger expression doesn't evaluate to a string:\n" + strXPath,
                                        "Action Error",
                                        System.Windows.Forms.MessageBoxButtons.OK,
                                        System.Windows.Forms.MessageBoxIcon.Error);                              
                                }

                                strIpcArguments = strIpcArguments.Substring(0, idx) + strResult 
                                    + strIpcArguments.Substring(idx2 + 1);
                                bFound = true;
                                break;
                            }
                        }

                        if (bFound) break;
                    }
                }
            }
         
            return new DccCommsCall(strIpcEvent, new object[] { new string[] { strIpcArguments } });
        }

        public string Name { get { return XmlHelpers.GetChildValue(m_xeAction, "Name"); } }
        /// <summary>
        /// True only when the Name child's text is exactly "Default", case included; a missing Name
        /// yields "" and so false.
        /// </summary>
        public bool IsDefault { get { return XmlHelpers.GetChildValue(m_xeAction, "Name").Equals("Default"); } }
    }
}
