/*
 * Holds the command-line settings in one shared instance reached through Get. ProcessCommandLine
 * fills in the input path, the output template and the list of XPath expressions, and the
 * properties read them back.
 */
using System.Collections.Generic;

namespace XPathPrinter
{
   public class Options
   {
      /// <summary>
      /// Created on first use of the class, so Get returns a ready instance until a caller assigns
      /// another.
      /// </summary>
      private static Options _options = new Options();
   
      private string m_input = "";
      private string m_output = "";
      private List<string> m_xpaths =new List<string>();
   
      public static Options Get
      {
         get { return _options; }
         set { _options = value; }
      }
   
      public void ProcessCommandLine(string[] args)
      {
         for (int  n = 0; n < args.Length; n++)
         {
            string cur   = args[n];
            // A flag given as the last argument gets an empty value; for args {"-i"}, Input stays
            // "" and n++ ends the loop.
            string param = n+1>=args.Length? "":args[n+1];
            switch(cur)
            {
             case("-i"):
               {
                  m_input = param;
                  n++;
               } break;
             case("-o"):
               {
                  m_output = param;
                  n++;
               } break;
             case("-xpath"):
               {
                  // Each -xpath adds to the list in command-line order, which fixes the %0%, %1%
                  // numbering later.
                  m_xpaths.Add(param);
                  n++;
               } break;
          } // switch
       }// for
      }// member function
   
      ///////////////////////////////////////////////////////////
      // Properties 
      public string Input
      {
         get { return m_input; }
         set { m_input = value; }
      }
   
      public string Output
      {
         get { return m_output; }
         set { m_output = value; }
      }
   
      public List<string> Xpaths
	  {
         get { return m_xpaths; }
         set { m_xpaths = value; }
      }
   }
}
